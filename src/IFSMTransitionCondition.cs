/// <summary>
/// A transition of FiniteStateMachine is taken when its condition holds.
/// </summary>
public interface IFSMTransitionCondition
{
    bool CheckCondition();
}

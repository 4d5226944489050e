/// <summary>
/// A state of FiniteStateMachine. OnEnter runs when the machine enters it, OnUpdate on every tick
/// while it is current, and OnExit when the machine leaves it.
/// </summary>
public class FSMState
{
    public virtual void OnEnter()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnExit()
    {
    }
}

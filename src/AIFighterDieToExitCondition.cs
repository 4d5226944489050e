/*
 * Transition from dying to exit whose check always returns false, so it never fires.
 */
using UnityEngine;

public class AIFighterDieToExitCondition : AIFighterTransitionCondition
{
    public AIFighterDieToExitCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }

    public override bool CheckCondition()
    {
        return false;
    }
}

/*
 * Moves the fighter from chasing to attacking once the aim system holds a locked target that is
 * within missile attack range.
 */
using UnityEngine;

public class AIFighterChaseToAttackCondition : AIFighterTransitionCondition
{
    public AIFighterChaseToAttackCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }

    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.target != null &&
            m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.isTargetInMissileAttackRange)
        {
            return true;
        }
        return false;
    }
}

/*
 * Moves a patrolling fighter to chase when a target is locked but not yet in missile range, the
 * complement of the patrol-to-attack check.
 */
using UnityEngine;

public class AIFighterPatrolToChaseCondition : AIFighterTransitionCondition
{
    public AIFighterPatrolToChaseCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }

    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.target != null &&
            !m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.isTargetInMissileAttackRange)
        {
            return true;
        }
        return false;
    }
}

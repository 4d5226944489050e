/*
 * Sends a chasing fighter back to patrol as soon as the aim system holds no locked target.
 */
using UnityEngine;

public class AIFighterChaseToPatrolCondition : AIFighterTransitionCondition
{
    public AIFighterChaseToPatrolCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }

    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.target == null)
        {
            return true;
        }
        return false;
    }
}

/*
 * Lets the fighter leave its collision-avoidance state for patrol once the sensor system reports
 * none of its three hit warnings.
 */
using UnityEngine;

public class AIFighterAvoidHitUnitToPatrolCondition : AIFighterTransitionCondition
{
    public AIFighterAvoidHitUnitToPatrolCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }

    public override bool CheckCondition()
    {
        if (!m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillHitUnit && !m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillHitGround && !m_AIFighterCenterControlSystem.AIFighterSensorSystem.IsHitSomething)
        {
            return true;
        }
        return false;
    }
}

/*
 * Ends evasion and returns to patrol once the sensor system reports neither a general attack
 * warning nor a missile warning.
 */
using UnityEngine;

public class AIFighterEvadeToPatrolCondition : AIFighterTransitionCondition
{
    public AIFighterEvadeToPatrolCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }

    public override bool CheckCondition()
    {
        if (!m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillBeAttack && !m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillBeAttackByMissile)
        {
            return true;
        }
        return false;
    }
}

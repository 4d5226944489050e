/*
 * Transition test that returns true when the sensor system flags an incoming attack, either a
 * general one or one by missile; either flag alone is enough.
 */
using UnityEngine;


public class AIFighterAnyToEvadeCondition : AIFighterTransitionCondition
{


    public AIFighterAnyToEvadeCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillBeAttack == true || m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillBeAttackByMissile == true)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

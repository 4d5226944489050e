/*
 * Transition test that returns true when the sensor system raises any one of three hazard flags:
 * an expected hit on a unit, an expected hit on the ground, or a hit already happening.
 */
using UnityEngine;


public class AIFighterAnyToAvoidHitCondition : AIFighterTransitionCondition
{


    public AIFighterAnyToAvoidHitCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillHitUnit == true || m_AIFighterCenterControlSystem.AIFighterSensorSystem.WillHitGround == true || m_AIFighterCenterControlSystem.AIFighterSensorSystem.IsHitSomething == true)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

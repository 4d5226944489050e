/*
 * Transition test from attack to chase: true while a target is still held but is outside missile
 * attack range. Losing the target altogether is left to the patrol test.
 */
using UnityEngine;


public class AIFighterAttackToChaseCondition : AIFighterTransitionCondition
{


    public AIFighterAttackToChaseCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.target != null && m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.isTargetInMissileAttackRange == false)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

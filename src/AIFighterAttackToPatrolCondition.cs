/*
 * Transition test from attack to patrol that fires only when the aim system holds no target.
 * Unity's null comparison also treats a destroyed GameObject as null.
 */
using UnityEngine;


public class AIFighterAttackToPatrolCondition : AIFighterTransitionCondition
{


    public AIFighterAttackToPatrolCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterAimSystem.singleTargetStateInfo.target == null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

/*
 * Transition test that reports death once current life reaches zero or drops below it, so damage
 * that overshoots zero still counts.
 */
using UnityEngine;


public class AIFighterAnyToDieCondition : AIFighterTransitionCondition
{


    public AIFighterAnyToDieCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override bool CheckCondition()
    {
        if (m_AIFighterCenterControlSystem.AIFighterLifeSystem.LifeCurrent <= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

/*
 * Death handling done entirely in OnEnter. It plays the die effect, then does one of two things.
 * With a spawner set, it lowers that spawner's fighter count for the round by one and recycles the
 * fighter. Without one, it destroys the GameObject. The death event is invoked in both paths,
 * before the recycle or destroy.
 */
using UnityEngine;


public class AIFighterDieState : AIFighterFSMState
{


    public AIFighterDieState(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override void OnEnter()
    {
        m_AIFighterCenterControlSystem.AIFighterLifeSystem.PlayUnitDieEffect();




        // recycle
        if (m_AIFighterCenterControlSystem.AIFighterSpawner != null)
        {
            m_AIFighterCenterControlSystem.AIFighterSpawner.CurrentRoundFighterNum = m_AIFighterCenterControlSystem.AIFighterSpawner.CurrentRoundFighterNum - 1;
            m_AIFighterCenterControlSystem.AIFighterLifeSystem.deathEvent.Invoke();

            m_AIFighterCenterControlSystem.Recycle();
        }
        // destroy
        else
        {
            m_AIFighterCenterControlSystem.AIFighterLifeSystem.deathEvent.Invoke();
            
            GameObject.Destroy(m_AIFighterCenterControlSystem.gameObject);
        }
    }


    public override void OnUpdate()
    {

    }


    public override void OnExit()
    {

    }
}

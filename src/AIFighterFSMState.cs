/*
 * Base for the fighter's states. It stores the center control system given at construction,
 * through which each derived state reaches the flight, aim, sensor and life subsystems.
 */
using UnityEngine;


public class AIFighterFSMState : FSMState
{
    
    
    /// <summary>
    /// state
    /// </summary>
    /// <param name="aiFighterCenterControlSystem"></param>
    public AIFighterFSMState(AIFighterCenterControlSystem aiFighterCenterControlSystem)
    {
        m_AIFighterCenterControlSystem = aiFighterCenterControlSystem;
    }
    protected AIFighterCenterControlSystem m_AIFighterCenterControlSystem;
}

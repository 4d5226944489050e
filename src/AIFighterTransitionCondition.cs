/*
 * Base transition condition that gives subclasses the fighter's central control system, through
 * which they read the aim and sensor systems.
 */
using UnityEngine;

public class AIFighterTransitionCondition : IFSMTransitionCondition
{
    protected AIFighterCenterControlSystem m_AIFighterCenterControlSystem;

    public AIFighterTransitionCondition(AIFighterCenterControlSystem aiFighterCenterControlSystem)
    {
        m_AIFighterCenterControlSystem = aiFighterCenterControlSystem;
    }

    /// <summary>
    /// The default check returns false, so a base instance never triggers a transition.
    /// </summary>
    public virtual bool CheckCondition()
    {
        return false;
    }
}

/*
 * Serves as the base for aircraft animation components. It caches the GameObject's Animator and
 * drives missile-launch and special-door Animator parameters by name. Subclasses supply
 * WingAnimationInterface for control-surface motion. Methods ending in _AnimEvent either write
 * Animator bools or forward an integer through SafeEvent.Invoke to the matching public event.
 */
using UnityEngine;

public abstract class FighterAnimationSystem : MonoBehaviour
{
    public bool animationEventLaunchMissile;

    private Animator m_Animator;

    public abstract void WingAnimationInterface(float engineInput, float yawInput, float pitchInput, float rollInput);

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call this, or every Animator call below finds
        // m_Animator unset.
        m_Animator = GetComponent<Animator>();
    }

    public void SwitchMissileType_AnimEvent(int missileType)
    {
        SafeEvent.Invoke(SwitchMissileTypeEvent, missileType);
    }

    public event System.Action<int> SwitchMissileTypeEvent;

    public bool GetLaunchGeneralMissile_State(int index)
    {
        // Index 2 reads the bool parameter IsLaunchGeneralMissile2, so the Animator controller
        // must define one such parameter for each index used.
        string parameterName = string.Format("IsLaunchGeneralMissile{0}", index);
        return m_Animator.GetBool(parameterName);
    }

    public void LaunchGeneralMissile_Animation(int index)
    {
        string triggerName = string.Format("LaunchGeneralMissile{0}", index);
        m_Animator.SetTrigger(triggerName);
    }

    public void LaunchGeneralMissile_AnimEvent(int generalMissileIndex)
    {
        SafeEvent.Invoke(LaunchGeneralMissileEvent, generalMissileIndex);
    }

    public event System.Action<int> LaunchGeneralMissileEvent;

    public void SetLaunchGeneralMissile_State_True_AnimEvent(int index)
    {
        string parameterName = string.Format("IsLaunchGeneralMissile{0}", index);
        m_Animator.SetBool(parameterName, true);
    }

    public void SetLaunchGeneralMissile_State_False_AnimEvent(int index)
    {
        string parameterName = string.Format("IsLaunchGeneralMissile{0}", index);
        m_Animator.SetBool(parameterName, false);
    }

    public void OpenSpecialMissileDoor()
    {
        m_Animator.SetTrigger("OpenSpecialMissileDoor");
    }

    public void CloseSpecialMissileDoor()
    {
        m_Animator.SetTrigger("CloseSpecialMissileDoor");
    }

    public bool GetSpecialMissileDoor_State()
    {
        return m_Animator.GetBool("IsSpecialMissileDoorOpen");
    }

    public void SetSpecialMissileDoor_State_AnimEvent(int stateValue)
    {
        // Only 1 opens the door; any other value, including 0, sets the state to closed.
        if (stateValue == 1)
        {
            m_Animator.SetBool("IsSpecialMissileDoorOpen", true);
            return;
        }
        m_Animator.SetBool("IsSpecialMissileDoorOpen", false);
    }
}

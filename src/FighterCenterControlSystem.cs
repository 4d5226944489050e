/*
 * Wires the fighter's subsystems together and feeds them control input each frame. Awake collects
 * the components, and Start picks the hardware or mobile input source before binding events, so
 * every subscription lands on that chosen source. Update reads the source's four axes, adds the
 * accumulated mouse travel to pitch and roll, and hands the same values to the flight and
 * wing-animation systems. The bindings route input presses to weapons, camera and map switching,
 * and let the flight, camera, missile, radar and animation systems call one another without
 * holding direct references.
 */
using UnityEngine;


public class FighterCenterControlSystem : MonoBehaviour
{
    public bool OpenMobileInputMode;
    private FighterBaseInputSystem m_FighterInputSystem;
    private FighterHardwareInputSystem m_FighterHardwareInputSystem;
    private FighterMobileInputSystem m_FighterMobileInputSystem;
    private FighterFlightSystem m_FighterFlightSystem;
    private FighterHUDSystem m_FighterHUDSystem;
    private FighterCameraSystem m_FighterCameraSystem;
    private FighterMissileSystem m_FighterMissileSystem;
    private FighterMachineGunSystem m_FighterMachineGunSystem;
    private FighterAnimationSystem m_FighterAnimationSystem;
    private FighterRadarSystem m_FighterRadarSystem;
    private FighterSateliteSystem m_FighterSateliteSystem;
    private int m_MapIndex;
    private float mouseX_Axis;
    private float mouseY_Axis;
    void Awake()
    {
        m_FighterHardwareInputSystem = GetComponent<FighterHardwareInputSystem>();
        m_FighterMobileInputSystem = GetComponent<FighterMobileInputSystem>();

        m_FighterFlightSystem = GetComponent<FighterFlightSystem>();
        m_FighterHUDSystem = GetComponent<FighterHUDSystem>();
        m_FighterCameraSystem = GetComponent<FighterCameraSystem>();
        m_FighterMachineGunSystem = GetComponent<FighterMachineGunSystem>();
        m_FighterMissileSystem = GetComponent<FighterMissileSystem>();
        // Only the animation system is looked up among the children. Every other system must sit
        // on this object for GetComponent to find it.
        m_FighterAnimationSystem = GetComponentInChildren<FighterAnimationSystem>();
        m_FighterRadarSystem = GetComponent<FighterRadarSystem>();
        m_FighterSateliteSystem = GetComponent<FighterSateliteSystem>();
    }
    void Start()
    {
        bool hardware_activeFlag = false;
        bool mobile_activeFlag = false;
        if (OpenMobileInputMode)
        {
            hardware_activeFlag = false;
            mobile_activeFlag = true;
        }
        else
        {
            hardware_activeFlag = true;
            mobile_activeFlag = false;
        }
        m_FighterHardwareInputSystem.ActiveHardwareInput(hardware_activeFlag);
        m_FighterMobileInputSystem.ActiveMobileInput(mobile_activeFlag);

        if (OpenMobileInputMode)
        {
            m_FighterInputSystem = m_FighterMobileInputSystem;
        }
        else
        {
            m_FighterInputSystem = m_FighterHardwareInputSystem;
        }
        // On Android and iOS players, the mobile source is forced on whatever OpenMobileInputMode
        // says, overriding the choice made above.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_FighterHardwareInputSystem.ActiveHardwareInput(false);
            m_FighterMobileInputSystem.ActiveMobileInput(true);
            m_FighterInputSystem = m_FighterMobileInputSystem;
        }
        // Binding must follow source selection because the handlers attach to
        // m_FighterInputSystem's events. Binding earlier would subscribe to no source or to the
        // wrong one.
        FighterAllSystemBinding();
    }

    void Update()
    {
        var speedControlInput = m_FighterInputSystem.SpeedControlInput;
        var yawInput = m_FighterInputSystem.YawInput;
        var pitchInput = m_FighterInputSystem.PitchInput;
        var rollInput = m_FighterInputSystem.RollInput;

        // The mouse travel so far, held within full deflection, adds to the chosen source's pitch
        // and roll and does not fall back to zero when the mouse stops.
        mouseX_Axis = Mathf.Clamp(mouseX_Axis + Input.GetAxis("Mouse X"), -1f, 1f);
        mouseY_Axis = Mathf.Clamp(mouseY_Axis + Input.GetAxis("Mouse Y"), -1f, 1f);

        // The sums are not clamped, so with a hardware source in ±1, pitch and roll can reach ±2.
        // The flight and animation systems receive identical values.
        m_FighterFlightSystem.FlightSystemInterface(speedControlInput, yawInput, pitchInput + mouseY_Axis, rollInput + mouseX_Axis);

        m_FighterAnimationSystem.WingAnimationInterface(speedControlInput, yawInput, pitchInput + mouseY_Axis, rollInput + mouseX_Axis);
    }
    public void DisableAllSystem()
    {
        // Setting enabled to false stops Unity's Update and FixedUpdate calls on these components
        // but leaves the subscriptions from FighterAllSystemBinding in place. This component is
        // not in the list, so its Update keeps calling FlightSystemInterface.
        m_FighterHardwareInputSystem.enabled = false;
        m_FighterMobileInputSystem.enabled = false;
        m_FighterFlightSystem.enabled = false;
        m_FighterAnimationSystem.enabled = false;
        m_FighterHUDSystem.enabled = false;
        m_FighterCameraSystem.enabled = false;
        m_FighterMachineGunSystem.enabled = false;
        m_FighterMissileSystem.enabled = false;
        m_FighterRadarSystem.enabled = false;
        m_FighterSateliteSystem.enabled = false;
    }
    void FighterAllSystemBinding()
    {
        m_FighterInputSystem.MachineGunEvent += m_FighterMachineGunSystem.FireGun;
        m_FighterInputSystem.ChangeTargetEvent += m_FighterMissileSystem.SwitchTarget;

        // This flag on the animation system chooses which missile handlers take input: the
        // _Animation variants, or direct launch and switch.
        if (m_FighterAnimationSystem.animationEventLaunchMissile)
        {
            m_FighterInputSystem.LaunchMissileEvent += m_FighterMissileSystem.LaunchMissile_Animation;
            m_FighterInputSystem.ChangeMissileTypeEvent += m_FighterMissileSystem.SwitchMissileType_Animation;
        }
        else
        {
            m_FighterInputSystem.LaunchMissileEvent += m_FighterMissileSystem.LaunchMissile;
            m_FighterInputSystem.ChangeMissileTypeEvent += m_FighterMissileSystem.SwitchMissileType;
        }

        m_FighterInputSystem.ChangeCameraViewEvent += m_FighterCameraSystem.ChangeViewInterface;
        m_FighterInputSystem.ChangeMapEvent += ChangeMap;

        // The animation system's own events reach the missile system whichever branch above was
        // taken.
        m_FighterAnimationSystem.SwitchMissileTypeEvent += m_FighterMissileSystem.SwitchMissileType_AnimationEvent;
        m_FighterAnimationSystem.LaunchGeneralMissileEvent += m_FighterMissileSystem.LaunchGeneralMissileAnimationEvent;

        // Cockpit state from the camera drives the HUD, while throttle, brake and collisions from
        // the flight model drive the camera offset and shake.
        m_FighterCameraSystem.IsInCockpitViewEvent += m_FighterHUDSystem.ShowCockpitHUDInterface;

        m_FighterFlightSystem.Throttle_Brake_Event += m_FighterCameraSystem.CameraMoveUpdateInterface;

        m_FighterFlightSystem.Collision_Event += m_FighterCameraSystem.CollisionInterace;

        m_FighterMissileSystem.AttackTargetEvent += m_FighterRadarSystem.FadeScaleEvent;

        m_FighterRadarSystem.RadarUIItemAnimationEvent += m_FighterMissileSystem.RadarSystemUIItemAnimationEvent;
    }
    /// <summary>
    /// Removes the handlers FighterAllSystemBinding added. It must see the same
    /// m_FighterInputSystem and the same animationEventLaunchMissile value, or the removals will
    /// not match what was added.
    /// </summary>
    void FighterAllSystemUnbinding()
    {
        m_FighterInputSystem.MachineGunEvent -= m_FighterMachineGunSystem.FireGun;
        m_FighterInputSystem.ChangeTargetEvent -= m_FighterMissileSystem.SwitchTarget;

        if (m_FighterAnimationSystem.animationEventLaunchMissile)
        {
            m_FighterInputSystem.LaunchMissileEvent -= m_FighterMissileSystem.LaunchMissile_Animation;
            m_FighterInputSystem.ChangeMissileTypeEvent -= m_FighterMissileSystem.SwitchMissileType_Animation;
        }
        else
        {
            m_FighterInputSystem.LaunchMissileEvent -= m_FighterMissileSystem.LaunchMissile;
            m_FighterInputSystem.ChangeMissileTypeEvent -= m_FighterMissileSystem.SwitchMissileType;
        }

        m_FighterInputSystem.ChangeCameraViewEvent -= m_FighterCameraSystem.ChangeViewInterface;
        m_FighterInputSystem.ChangeMapEvent -= ChangeMap;

        m_FighterAnimationSystem.SwitchMissileTypeEvent -= m_FighterMissileSystem.SwitchMissileType_AnimationEvent;
        m_FighterAnimationSystem.LaunchGeneralMissileEvent -= m_FighterMissileSystem.LaunchGeneralMissileAnimationEvent;

        m_FighterCameraSystem.IsInCockpitViewEvent -= m_FighterHUDSystem.ShowCockpitHUDInterface;

        m_FighterFlightSystem.Throttle_Brake_Event -= m_FighterCameraSystem.CameraMoveUpdateInterface;
        m_FighterFlightSystem.Collision_Event -= m_FighterCameraSystem.CollisionInterace;
        m_FighterMissileSystem.AttackTargetEvent -= m_FighterRadarSystem.FadeScaleEvent;

        m_FighterRadarSystem.RadarUIItemAnimationEvent -= m_FighterMissileSystem.RadarSystemUIItemAnimationEvent;
    }
    void ChangeMap()
    {
        // m_MapIndex starts at 0, so the first press moves to 1, which shows the satellite map and
        // hides the radar map; the next press returns to the radar map.
        m_MapIndex++;
        m_MapIndex %= 2;
        switch (m_MapIndex)
        {
            case 0:
                {
                    m_FighterRadarSystem.ShowUIMapOnScreen(true);
                    m_FighterSateliteSystem.ShowUIMapOnScreen(false);
                }
                break;
            case 1:
                {
                    m_FighterRadarSystem.ShowUIMapOnScreen(false);
                    m_FighterSateliteSystem.ShowUIMapOnScreen(true);
                }
                break;
        }
    }
}

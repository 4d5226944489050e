using UnityEngine;

/// <summary>
/// Touch input source. The fixed joystick gives speed (y) and yaw (x), the floating stick gives
/// pitch (y) and roll (x). The gun button raises MachineGunEvent with its held state every frame,
/// and the other buttons raise their events when clicked, as the keys do in
/// FighterHardwareInputSystem.
/// </summary>
public class FighterMobileInputSystem : FighterBaseInputSystem
{
    public RectTransform mobileInputPanel;
    public VirtualJoyStick speedYawJoyStick;
    public DynamicVirtualStick pitchRollStick;
    public VirtualButton machineGunButton;
    public VirtualButton launchMissileButton;
    public VirtualButton changeTargetButton;
    public VirtualButton changeMissileTypeButton;
    public VirtualButton changeCameraViewButton;
    public VirtualButton changeMapButton;

    private bool m_ActiveMobileFlag;

    private void Awake()
    {
        launchMissileButton.OnPointerClickEvent.AddListener(() => RaiseWhenActive(LaunchMissileEvent));
        changeTargetButton.OnPointerClickEvent.AddListener(() => RaiseWhenActive(ChangeTargetEvent));
        changeMissileTypeButton.OnPointerClickEvent.AddListener(() => RaiseWhenActive(ChangeMissileTypeEvent));
        changeCameraViewButton.OnPointerClickEvent.AddListener(() => RaiseWhenActive(ChangeCameraViewEvent));
        changeMapButton.OnPointerClickEvent.AddListener(() => RaiseWhenActive(ChangeMapEvent));
    }

    private void Update()
    {
        if (!m_ActiveMobileFlag)
        {
            return;
        }
        Vector2 speedYaw = speedYawJoyStick.GetInputVector();
        Vector2 pitchRoll = pitchRollStick.GetInputVector();
        SpeedControlInput = speedYaw.y;
        YawInput = speedYaw.x;
        PitchInput = pitchRoll.y;
        RollInput = pitchRoll.x;

        SafeEvent.Invoke(MachineGunEvent, machineGunButton.IsPressed);
    }

    /// <summary>
    /// Turns this input source and its on-screen controls on or off.
    /// </summary>
    public void ActiveMobileInput(bool active)
    {
        m_ActiveMobileFlag = active;
        mobileInputPanel.gameObject.SetActive(active);
    }

    private void RaiseWhenActive(System.Action action)
    {
        if (m_ActiveMobileFlag && enabled)
        {
            SafeEvent.Invoke(action);
        }
    }
}

/*
 * Turns key presses into smoothed control axes and input events for the fighter while activated.
 * Update does nothing until ActiveHardwareInput(true) is called. After that, it steps each of the
 * four axes through UpdateAxisInput and publishes them to the base-class properties, with roll
 * sign-flipped. It sends the machine-gun held state every frame and raises the other events on the
 * frame a key goes down.
 */
using UnityEngine;
using System;

public class FighterHardwareInputSystem : FighterBaseInputSystem
{
    public HardwareAxis engineAxis = new HardwareAxis(KeyCode.W, KeyCode.S);
    public HardwareAxis yawAxis = new HardwareAxis(KeyCode.D, KeyCode.A);
    public HardwareAxis rollAxis = new HardwareAxis(KeyCode.L, KeyCode.J);
    public HardwareAxis pitchAxis = new HardwareAxis(KeyCode.I, KeyCode.K);

    public float sensitive = 3;
    public float gravity = 3;
    public KeyCode MachineGunButton = KeyCode.LeftShift;
    public KeyCode MissileButton = KeyCode.Space;
    public KeyCode ChangeTargetButton = KeyCode.E;
    public KeyCode ChangeMissileTypeButton = KeyCode.Q;
    public KeyCode ChangeViewButton = KeyCode.V;
    public KeyCode ChangeMapButton = KeyCode.R;

    private float m_EngineInputValue;
    private float m_YawInputValue;
    private float m_RollInputValue;
    private float m_PitchInputValue;

    private bool m_ActiveHardwareFlag;

    void Start()
    {

    }

    void Update()
    {
        if (!m_ActiveHardwareFlag)
        {
            // While inactive, the axis properties keep whatever values were last published.
            return;
        }
        m_EngineInputValue = UpdateAxisInput(engineAxis, m_EngineInputValue);
        m_YawInputValue = UpdateAxisInput(yawAxis, m_YawInputValue);
        m_PitchInputValue = UpdateAxisInput(pitchAxis, m_PitchInputValue);
        m_RollInputValue = UpdateAxisInput(rollAxis, m_RollInputValue);

        SpeedControlInput = m_EngineInputValue;
        YawInput = m_YawInputValue;
        PitchInput = m_PitchInputValue;
        // Roll is negated, so holding L, the positive key, gives a negative RollInput.
        RollInput = -m_RollInputValue;

        bool machineGunInput = Input.GetKey(MachineGunButton);
        SafeEvent.Invoke(MachineGunEvent, machineGunInput);

        if (Input.GetKeyDown(MissileButton))
        {
            SafeEvent.Invoke(LaunchMissileEvent);
        }
        if (Input.GetKeyDown(ChangeTargetButton))
        {
            SafeEvent.Invoke(ChangeTargetEvent);
        }
        if (Input.GetKeyDown(ChangeMissileTypeButton))
        {
            SafeEvent.Invoke(ChangeMissileTypeEvent);
        }
        if (Input.GetKeyDown(ChangeViewButton))
        {
            SafeEvent.Invoke(ChangeCameraViewEvent);
        }
        if (Input.GetKeyDown(ChangeMapButton))
        {
            SafeEvent.Invoke(ChangeMapEvent);
        }
    }

    public void ActiveHardwareInput(bool active)
    {
        m_ActiveHardwareFlag = active;
    }
    /// <summary>
    /// Moves axisValue by sensitive × deltaTime per frame toward 1, −1 or 0. At sensitive 3 and 60
    /// fps that is 0.05 per frame, so full deflection from rest takes about a third of a second.
    /// Holding both keys applies both steps in turn, so they largely cancel and the value stays
    /// near where it was. Releasing both keys returns the value to zero at the same rate.
    /// </summary>
    private float UpdateAxisInput(HardwareAxis hardwareAxis, float axisValue)
    {
        // The down flags live on the HardwareAxis object, which is a class, so they persist
        // between frames. A key counts as down from its press until GetKey reports it released.
        if (Input.GetKeyDown(hardwareAxis.positiveButton))
        {
            hardwareAxis.positiveButtonIsDown = true;
        }
        else if (!Input.GetKey(hardwareAxis.positiveButton))
        {
            hardwareAxis.positiveButtonIsDown = false;
        }
        if (Input.GetKeyDown(hardwareAxis.negativeButton))
        {
            hardwareAxis.negativeButtonIsDown = true;
        }
        else if (!Input.GetKey(hardwareAxis.negativeButton))
        {
            hardwareAxis.negativeButtonIsDown = false;
        }
        if (hardwareAxis.positiveButtonIsDown)
        {
            axisValue = Mathf.MoveTowards(axisValue, 1, sensitive * Time.deltaTime);
        }
        if (hardwareAxis.negativeButtonIsDown)
        {
            axisValue = Mathf.MoveTowards(axisValue, -1, sensitive * Time.deltaTime);
        }
        if (!hardwareAxis.positiveButtonIsDown && !hardwareAxis.negativeButtonIsDown)
        {
            axisValue = Mathf.MoveTowards(axisValue, 0, sensitive * Time.deltaTime);
        }
        return axisValue;
    }

    [Serializable]
    public class HardwareAxis
    {
        public KeyCode positiveButton;
        public KeyCode negativeButton;
        /// <summary>
        /// Hidden from the inspector because they are runtime state set by UpdateAxisInput.
        /// </summary>
        [HideInInspector]
        public bool positiveButtonIsDown, negativeButtonIsDown;
        public HardwareAxis(KeyCode positiveButton, KeyCode negativeButton)
        {
            this.positiveButton = positiveButton;
            this.negativeButton = negativeButton;
            positiveButtonIsDown = negativeButtonIsDown = false;
        }
    }
}

/*
 * Animates another aircraft model's slats, flaps, elevators, rudders and a group of exhaust
 * Transforms from four cached inputs. WingAnimationInterface stores engine, yaw, pitch and roll,
 * and Update feeds them to WingAnimationControl each frame. That method eases private angles
 * toward input-derived targets, then writes them through UpdateLocalEulerAngles. There are no
 * ailerons, so the flaps carry the roll mix. All exhausts share a single angle with its own
 * damping.
 */
using UnityEngine;

public class F35AnimationSystem : FighterAnimationSystem
{
    public enum RotateAxis
    {
        X,
        Y,
        Z
    }

    //declare wings part variables
    public Transform leftSlat;
    public RotateAxis leftSlatAxis;
    public bool leftSlatAxisInvert;
    public Transform rightSlat;
    public RotateAxis rightSlatAxis;
    public bool rightSlatAxisInvert;

    public Transform leftFlap;
    public RotateAxis leftFlapAxis;
    public bool leftFlapAxisInvert;
    public Transform rightFlap;
    public RotateAxis rightFlapAxis;
    public bool rightFlapAxisInvert;

    public Transform leftElevator;
    public bool leftElevatorAxisInvert;
    public RotateAxis leftElevatorAxis;
    public Transform rightElevator;
    public RotateAxis rightElevatorAxis;
    public bool rightElevatorAxisInvert;

    public Transform leftRudder;
    public RotateAxis leftRudderAxis;
    public bool leftRudderAxisInvert;
    public Transform rightRudder;
    public RotateAxis rightRudderAxis;
    public bool rightRudderAxisInvert;

    /// <summary>
    /// Every entry turns by the same angle, about the same axis and with the same invert flag. The
    /// array and each element must be assigned, because the loop in WingAnimationControl visits all
    /// of them every frame.
    /// </summary>
    public Transform[] exhaustArray;
    public RotateAxis exhaustAxis;
    public bool exhaustAxisInvert;

    //declare wings part max angle
    public float leftSlatMaxAngle = 30f;
    public float rightSlatMaxAngle = 30f;
    public float leftFlapMaxAngle = 20f;
    public float rightFlapMaxAngle = 20f;
    public float leftElevatorMaxAngle = 15f;
    public float rightElevatorMaxAngle = 15f;
    public float leftRudderMaxAngle = 15f;
    public float rightRudderMaxAngle = 15f;
    public float exhaustMaxAngle = 15f;

    //decalre wings part damping
    public float wingsAnimationDamping = 10f;
    /// <summary>
    /// Lerp speed for the exhausts only. At deltaTime 0.02 it closes 10% of the gap per frame,
    /// against 20% for the surfaces at the default of 10.
    /// </summary>
    public float exhaustsAnimationDamping = 5f;

    //declare wings part current angle
    private float m_LeftSlatCurrentAngle;
    private float m_RightSlatCurrentAngle;
    private float m_LeftFlapCurrentAngle;
    private float m_RightFlapCurrentAngle;
    private float m_LeftElevatorCurrentAngle;
    private float m_RightElevatorCurrentAngle;
    private float m_LeftRudderCurrentAngle;
    private float m_RightRudderCurrentAngle;
    private float m_ExhaustCurrentAngle;

    private float m_EngineInput;
    private float m_PitchInput;
    private float m_YawInput;
    private float m_RollInput;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Update()
    {
        WingAnimationControl(m_EngineInput, m_PitchInput, m_YawInput, m_RollInput);
    }

    /// <summary>
    /// Parameter order is engine, yaw, pitch, roll, which differs from WingAnimationControl. Update
    /// reorders the values by field name.
    /// </summary>
    public override void WingAnimationInterface(float engineInput, float yawInput, float pitchInput, float rollInput)
    {
        m_EngineInput = engineInput;
        m_PitchInput = pitchInput;
        m_YawInput = yawInput;
        m_RollInput = rollInput;
    }

    public void WingAnimationControl(float engineInput, float pitchInput, float yawInput, float rollInput)
    {
        if (engineInput >= 0f)
        {
            m_LeftRudderCurrentAngle = Mathf.Lerp(m_LeftRudderCurrentAngle, -leftRudderMaxAngle * yawInput, Time.deltaTime * wingsAnimationDamping);
            m_RightRudderCurrentAngle = Mathf.Lerp(m_RightRudderCurrentAngle, -rightRudderMaxAngle * yawInput, Time.deltaTime * wingsAnimationDamping);
            // With a non-negative engine input, the flaps act as roll surfaces: left takes -roll
            // and right takes +roll.
            m_LeftFlapCurrentAngle = Mathf.Lerp(m_LeftFlapCurrentAngle, leftFlapMaxAngle * -rollInput, Time.deltaTime * wingsAnimationDamping);
            m_RightFlapCurrentAngle = Mathf.Lerp(m_RightFlapCurrentAngle, rightFlapMaxAngle * rollInput, Time.deltaTime * wingsAnimationDamping);
            // Exhausts tilt only with positive engine input, so engine 0.6 targets 15 × 0.6 = 9
            // degrees.
            m_ExhaustCurrentAngle = Mathf.Lerp(m_ExhaustCurrentAngle, exhaustMaxAngle * engineInput, Time.deltaTime * exhaustsAnimationDamping);
        }
        else
        {
            // A negative engine input splays the rudders apart: yaw 0 with engine -1 gives left 15
            // and right -15.
            m_LeftRudderCurrentAngle = Mathf.Lerp(m_LeftRudderCurrentAngle, leftRudderMaxAngle * (-yawInput - engineInput), Time.deltaTime * wingsAnimationDamping);
            m_RightRudderCurrentAngle = Mathf.Lerp(m_RightRudderCurrentAngle, rightRudderMaxAngle * (-yawInput + engineInput), Time.deltaTime * wingsAnimationDamping);
            // Flaps now combine roll with the negative engine value and are clamped to [0, 1]
            // before scaling, so they deflect one way only. Roll 1 with engine -1 gives left
            // Clamp01(-1 + 1) = 0 and right Clamp01(1 + 1) = 1, that is 0 and 20 degrees.
            m_LeftFlapCurrentAngle = Mathf.Lerp(m_LeftFlapCurrentAngle, leftFlapMaxAngle * Mathf.Clamp01(-rollInput - engineInput), Time.deltaTime * wingsAnimationDamping);
            m_RightFlapCurrentAngle = Mathf.Lerp(m_RightFlapCurrentAngle, rightFlapMaxAngle * Mathf.Clamp01(rollInput - engineInput), Time.deltaTime * wingsAnimationDamping);
            // A negative engine input returns every exhaust to 0.
            m_ExhaustCurrentAngle = Mathf.Lerp(m_ExhaustCurrentAngle, 0f, Time.deltaTime * exhaustsAnimationDamping);
        }

        // Slats use only the negative parts of pitch and engine input, summed and clamped to [-1,
        // 0].
        m_LeftSlatCurrentAngle = Mathf.Lerp(m_LeftSlatCurrentAngle, leftSlatMaxAngle * Mathf.Clamp(Mathf.Clamp(pitchInput, -1f, 0f) + Mathf.Clamp(engineInput, -1f, 0f), -1f, 0f), Time.deltaTime * wingsAnimationDamping);
        m_RightSlatCurrentAngle = Mathf.Lerp(m_RightSlatCurrentAngle, rightSlatMaxAngle * Mathf.Clamp(Mathf.Clamp(pitchInput, -1f, 0f) + Mathf.Clamp(engineInput, -1f, 0f), -1f, 0f), Time.deltaTime * wingsAnimationDamping);
        m_LeftElevatorCurrentAngle = Mathf.Lerp(m_LeftElevatorCurrentAngle, leftElevatorMaxAngle * (pitchInput - rollInput), Time.deltaTime * wingsAnimationDamping);
        m_RightElevatorCurrentAngle = Mathf.Lerp(m_RightElevatorCurrentAngle, rightElevatorMaxAngle * (pitchInput + rollInput), Time.deltaTime * wingsAnimationDamping);

        leftSlat.localEulerAngles = UpdateLocalEulerAngles(leftSlat, m_LeftSlatCurrentAngle, leftSlatAxis, leftSlatAxisInvert);
        rightSlat.localEulerAngles = UpdateLocalEulerAngles(rightSlat, m_RightSlatCurrentAngle, rightSlatAxis, rightSlatAxisInvert);
        leftFlap.localEulerAngles = UpdateLocalEulerAngles(leftFlap, m_LeftFlapCurrentAngle, leftFlapAxis, leftFlapAxisInvert);
        rightFlap.localEulerAngles = UpdateLocalEulerAngles(rightFlap, m_RightFlapCurrentAngle, rightFlapAxis, rightFlapAxisInvert);
        leftElevator.localEulerAngles = UpdateLocalEulerAngles(leftElevator, m_LeftElevatorCurrentAngle, leftElevatorAxis, leftElevatorAxisInvert);
        rightElevator.localEulerAngles = UpdateLocalEulerAngles(rightElevator, m_RightElevatorCurrentAngle, rightElevatorAxis, rightElevatorAxisInvert);
        leftRudder.localEulerAngles = UpdateLocalEulerAngles(leftRudder, m_LeftRudderCurrentAngle, leftRudderAxis, leftRudderAxisInvert);
        rightRudder.localEulerAngles = UpdateLocalEulerAngles(rightRudder, m_RightRudderCurrentAngle, rightRudderAxis, rightRudderAxisInvert);

        // All exhausts receive the one shared angle. An empty array skips this step.
        for (int i = 0; i < exhaustArray.Length; i++)
        {
            exhaustArray[i].localEulerAngles = UpdateLocalEulerAngles(exhaustArray[i], m_ExhaustCurrentAngle, exhaustAxis, exhaustAxisInvert);
        }
    }

    /// <summary>
    /// Replaces one local Euler component with the signed angle and keeps the other two. It returns
    /// the vector for the caller to assign.
    /// </summary>
    public Vector3 UpdateLocalEulerAngles(Transform transformRotate, float currentAngle, RotateAxis rotateAxis, bool invert)
    {
        Vector3 currentEulerAngles = transformRotate.localEulerAngles;
        float invertValue = 1f;
        if (invert == true)
        {
            invertValue = -1f;
        }
        if (rotateAxis == RotateAxis.X)
        {
            currentEulerAngles.x = currentAngle * invertValue;
        }
        else if (rotateAxis == RotateAxis.Y)
        {
            currentEulerAngles.y = currentAngle * invertValue;
        }
        else
        {
            currentEulerAngles.z = currentAngle * invertValue;
        }
        return currentEulerAngles;
    }
}

/*
 * Drives the control surfaces, exhaust petals and tail-flame roots of one aircraft model from four
 * stored inputs. WingAnimationInterface only caches the engine, yaw, pitch and roll values. Update
 * then hands them to WingAnimationControl every frame, which eases one private angle per part
 * toward a target built from those inputs. It writes each angle onto that part's Transform through
 * UpdateLocalEulerAngles. The sign of the engine input picks between two sets of targets, so
 * rudders, flaps and exhausts behave differently when it is negative.
 */
using UnityEngine;

public class F22AnimationSystem : FighterAnimationSystem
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

    public Transform leftAileron;
    public RotateAxis leftAileronAxis;
    public bool leftAileronAxisInvert;
    public Transform rightAileron;
    public RotateAxis rightAileronAxis;
    public bool rightAileronAxisInvert;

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

    public Transform leftEngineUpExhaust;
    public RotateAxis leftEngineUpExhaustAxis;
    public bool leftEngineUpExhaustInvert;
    public Transform leftEngineDownExhaust;
    public RotateAxis leftEngineDownExhaustAxis;
    public bool leftEngineDownExhaustInvert;
    public Transform rightEngineUpExhaust;
    public RotateAxis rightEngineUpExhaustAxis;
    public bool rightEngineUpExhaustInvert;
    public Transform rightEngineDownExhaust;
    public RotateAxis rightEngineDownExhaustAxis;
    public bool rightEngineDownExhaustInvert;

    public Transform leftTailFlameRoot;
    public RotateAxis leftTailFlameAxis;
    public bool leftTailFlameAxisInvert;
    public Transform rightTailFlameRoot;
    public RotateAxis rightTailFlameAxis;
    public bool rightTailFlameAxisInvert;

    //declare wings part max angle
    public float leftSlatMaxAngle = 30f;
    public float rightSlatMaxAngle = 30f;
    public float leftAileronMaxAngle = 15f;
    public float rightAileronMaxAngle = 15f;
    public float leftFlapMaxAngle = 20f;
    public float rightFlapMaxAngle = 20f;
    public float leftElevatorMaxAngle = 15f;
    public float rightElevatorMaxAngle = 15f;
    public float leftRudderMaxAngle = 15f;
    public float rightRudderMaxAngle = 15f;
    public float leftEngineUpExhaustMaxAngle = 15f;
    public float leftEngineDownExhaustMaxAngle = 15f;
    public float rightEngineUpExhaustMaxAngle = 15f;
    public float rightEngineDownExhaustMaxAngle = 15f;
    public float leftTailFlameMaxAngle = 7.5f;
    public float rightTailFlameMaxAngle = 7.5f;

    //decalre wings part damping
    public float wingsAnimationDamping = 10f;

    //declare wings part current angle
    private float m_LeftSlatCurrentAngle;
    private float m_RightSlatCurrentAngle;
    private float m_LeftAileronCurrentAngle;
    private float m_RightAileronCurrentAngle;
    private float m_LeftFlapCurrentAngle;
    private float m_RightFlapCurrentAngle;
    private float m_LeftElevatorCurrentAngle;
    private float m_RightElevatorCurrentAngle;
    private float m_LeftEngineUpExhaustCurrentAngle;
    private float m_LeftEngineDownExhaustCurrentAngle;
    private float m_RightEngineUpExhaustCurrentAngle;
    private float m_RightEngineDownExhaustCurrentAngle;
    private float m_LeftRudderCurrentAngle;
    private float m_RightRudderCurrentAngle;
    private float m_LeftTailFlameCurrentAngle;
    private float m_RightTailFlameCurrentAngle;

    /// <summary>
    /// Latest inputs cached by WingAnimationInterface and consumed by Update. They stay at zero
    /// until the first call, so until then every part eases toward 0.
    /// </summary>
    private float m_EngineInput;
    private float m_PitchInput;
    private float m_YawInput;
    private float m_RollInput;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Runs every frame even when the inputs have not changed, which is what keeps each part easing
    /// toward its target between input updates.
    /// </summary>
    private void Update()
    {
        WingAnimationControl(m_EngineInput, m_PitchInput, m_YawInput, m_RollInput);
    }

    /// <summary>
    /// Parameter order here is engine, yaw, pitch, roll, unlike WingAnimationControl's engine,
    /// pitch, yaw, roll. The values are stored by name, so Update passes them on correctly, but
    /// callers must follow this signature.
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
        // With a non-negative engine input, both rudders follow yaw together and the flaps return
        // to 0. The engine value is split across the upper and lower exhaust halves.
        if (engineInput >= 0f)
        {
            m_LeftRudderCurrentAngle = Mathf.Lerp(m_LeftRudderCurrentAngle, -leftRudderMaxAngle * yawInput, Time.deltaTime * wingsAnimationDamping);
            m_RightRudderCurrentAngle = Mathf.Lerp(m_RightRudderCurrentAngle, -rightRudderMaxAngle * yawInput, Time.deltaTime * wingsAnimationDamping);
            m_LeftFlapCurrentAngle = Mathf.Lerp(m_LeftFlapCurrentAngle, 0f, Time.deltaTime * wingsAnimationDamping);
            m_RightFlapCurrentAngle = Mathf.Lerp(m_RightFlapCurrentAngle, 0f, Time.deltaTime * wingsAnimationDamping);
            // Upper and lower petals take opposite halves of the engine input on top of the shared
            // pitch term. With pitch 0 and engine 1, upper = 15 × -(0 - 0.5) = 7.5 and lower = 15
            // × -(0 + 0.5) = -7.5, so they move apart. With pitch 1 and engine 0, both go to -15
            // and tilt together.
            m_LeftEngineUpExhaustCurrentAngle = Mathf.Lerp(m_LeftEngineUpExhaustCurrentAngle, leftEngineUpExhaustMaxAngle * -(pitchInput - engineInput / 2f), Time.deltaTime * wingsAnimationDamping);
            m_LeftEngineDownExhaustCurrentAngle = Mathf.Lerp(m_LeftEngineDownExhaustCurrentAngle, leftEngineDownExhaustMaxAngle * -(pitchInput + engineInput / 2f), Time.deltaTime * wingsAnimationDamping);
            m_RightEngineUpExhaustCurrentAngle = Mathf.Lerp(m_RightEngineUpExhaustCurrentAngle, rightEngineUpExhaustMaxAngle * -(pitchInput - engineInput / 2f), Time.deltaTime * wingsAnimationDamping);
            m_RightEngineDownExhaustCurrentAngle = Mathf.Lerp(m_RightEngineDownExhaustCurrentAngle, rightEngineDownExhaustMaxAngle * -(pitchInput + engineInput / 2f), Time.deltaTime * wingsAnimationDamping);
            // Tail flames tilt with pitch alone and use the same formula in both branches.
            m_LeftTailFlameCurrentAngle = Mathf.Lerp(m_LeftTailFlameCurrentAngle, leftTailFlameMaxAngle * pitchInput, Time.deltaTime * wingsAnimationDamping);
            m_RightTailFlameCurrentAngle = Mathf.Lerp(m_RightTailFlameCurrentAngle, rightTailFlameMaxAngle * pitchInput, Time.deltaTime * wingsAnimationDamping);
        }
        else
        {
            // With a negative engine input, the engine term is added to one rudder and subtracted
            // from the other, so they turn apart. With yaw 0 and engine -1, left = 15 × (0 + 1) =
            // 15 and right = 15 × (0 - 1) = -15. Yaw still shifts both by the same amount.
            m_LeftRudderCurrentAngle = Mathf.Lerp(m_LeftRudderCurrentAngle, leftRudderMaxAngle * (-yawInput - engineInput), Time.deltaTime * wingsAnimationDamping);
            m_RightRudderCurrentAngle = Mathf.Lerp(m_RightRudderCurrentAngle, rightRudderMaxAngle * (-yawInput + engineInput), Time.deltaTime * wingsAnimationDamping);
            // Flaps deploy in proportion to the negative engine input, so engine -0.5 gives -20 ×
            // -0.5 = 10 degrees.
            m_LeftFlapCurrentAngle = Mathf.Lerp(m_LeftFlapCurrentAngle, -leftFlapMaxAngle * engineInput, Time.deltaTime * wingsAnimationDamping);
            m_RightFlapCurrentAngle = Mathf.Lerp(m_RightFlapCurrentAngle, -rightFlapMaxAngle * engineInput, Time.deltaTime * wingsAnimationDamping);
            // In this branch the exhausts ignore the engine term and follow pitch only.
            m_LeftEngineUpExhaustCurrentAngle = Mathf.Lerp(m_LeftEngineUpExhaustCurrentAngle, leftEngineUpExhaustMaxAngle * -pitchInput, Time.deltaTime * wingsAnimationDamping);
            m_LeftEngineDownExhaustCurrentAngle = Mathf.Lerp(m_LeftEngineDownExhaustCurrentAngle, leftEngineDownExhaustMaxAngle * -pitchInput, Time.deltaTime * wingsAnimationDamping);
            m_RightEngineUpExhaustCurrentAngle = Mathf.Lerp(m_RightEngineUpExhaustCurrentAngle, rightEngineUpExhaustMaxAngle * -pitchInput, Time.deltaTime * wingsAnimationDamping);
            m_RightEngineDownExhaustCurrentAngle = Mathf.Lerp(m_RightEngineDownExhaustCurrentAngle, rightEngineDownExhaustMaxAngle * -pitchInput, Time.deltaTime * wingsAnimationDamping);
            m_LeftTailFlameCurrentAngle = Mathf.Lerp(m_LeftTailFlameCurrentAngle, leftTailFlameMaxAngle * pitchInput, Time.deltaTime * wingsAnimationDamping);
            m_RightTailFlameCurrentAngle = Mathf.Lerp(m_RightTailFlameCurrentAngle, rightTailFlameMaxAngle * pitchInput, Time.deltaTime * wingsAnimationDamping);
        }

        // Slats respond only to negative pitch and negative engine input. Each is clamped to [-1,
        // 0], then they are summed and clamped again, so positive values never move the slats.
        // Pitch -0.5 with engine -0.8 sums to -1.3, clamps to -1 and targets -30 degrees.
        m_LeftSlatCurrentAngle = Mathf.Lerp(m_LeftSlatCurrentAngle, leftSlatMaxAngle * Mathf.Clamp(Mathf.Clamp(pitchInput, -1f, 0f) + Mathf.Clamp(engineInput, -1f, 0f), -1f, 0f), Time.deltaTime * wingsAnimationDamping);
        m_RightSlatCurrentAngle = Mathf.Lerp(m_RightSlatCurrentAngle, rightSlatMaxAngle * Mathf.Clamp(Mathf.Clamp(pitchInput, -1f, 0f) + Mathf.Clamp(engineInput, -1f, 0f), -1f, 0f), Time.deltaTime * wingsAnimationDamping);
        // Ailerons take opposite signs of the roll input, so the two sides deflect in opposite
        // directions during a roll.
        m_LeftAileronCurrentAngle = Mathf.Lerp(m_LeftAileronCurrentAngle, -leftAileronMaxAngle * rollInput, Time.deltaTime * wingsAnimationDamping);
        m_RightAileronCurrentAngle = Mathf.Lerp(m_RightAileronCurrentAngle, rightAileronMaxAngle * rollInput, Time.deltaTime * wingsAnimationDamping);
        // Elevators mix pitch and roll, so a roll moves them differentially. Pitch 0.5 with roll 1
        // gives left 15 × -0.5 = -7.5 and right 15 × 1.5 = 22.5. The right value is past the
        // configured maximum, since nothing clamps the sum.
        m_LeftElevatorCurrentAngle = Mathf.Lerp(m_LeftElevatorCurrentAngle, leftElevatorMaxAngle * (pitchInput - rollInput), Time.deltaTime * wingsAnimationDamping);
        m_RightElevatorCurrentAngle = Mathf.Lerp(m_RightElevatorCurrentAngle, rightElevatorMaxAngle * (pitchInput + rollInput), Time.deltaTime * wingsAnimationDamping);

        // Transforms are written only after all the angles have been updated. Each call returns
        // the Transform's current local Euler angles with just the configured component replaced.
        leftSlat.localEulerAngles = UpdateLocalEulerAngles(leftSlat, m_LeftSlatCurrentAngle, leftSlatAxis, leftSlatAxisInvert);
        rightSlat.localEulerAngles = UpdateLocalEulerAngles(rightSlat, m_RightSlatCurrentAngle, rightSlatAxis, rightSlatAxisInvert);
        leftAileron.localEulerAngles = UpdateLocalEulerAngles(leftAileron, m_LeftAileronCurrentAngle, leftAileronAxis, leftAileronAxisInvert);
        rightAileron.localEulerAngles = UpdateLocalEulerAngles(rightAileron, m_RightAileronCurrentAngle, rightAileronAxis, rightAileronAxisInvert);
        leftFlap.localEulerAngles = UpdateLocalEulerAngles(leftFlap, m_LeftFlapCurrentAngle, leftFlapAxis, leftFlapAxisInvert);
        rightFlap.localEulerAngles = UpdateLocalEulerAngles(rightFlap, m_RightFlapCurrentAngle, rightFlapAxis, rightFlapAxisInvert);
        leftElevator.localEulerAngles = UpdateLocalEulerAngles(leftElevator, m_LeftElevatorCurrentAngle, leftElevatorAxis, leftElevatorAxisInvert);
        rightElevator.localEulerAngles = UpdateLocalEulerAngles(rightElevator, m_RightElevatorCurrentAngle, rightElevatorAxis, rightElevatorAxisInvert);
        leftRudder.localEulerAngles = UpdateLocalEulerAngles(leftRudder, m_LeftRudderCurrentAngle, leftRudderAxis, leftRudderAxisInvert);
        rightRudder.localEulerAngles = UpdateLocalEulerAngles(rightRudder, m_RightRudderCurrentAngle, rightRudderAxis, rightRudderAxisInvert);
        leftEngineUpExhaust.localEulerAngles = UpdateLocalEulerAngles(leftEngineUpExhaust, m_LeftEngineUpExhaustCurrentAngle, leftEngineUpExhaustAxis, leftEngineUpExhaustInvert);
        leftEngineDownExhaust.localEulerAngles = UpdateLocalEulerAngles(leftEngineDownExhaust, m_LeftEngineDownExhaustCurrentAngle, leftEngineDownExhaustAxis, leftEngineDownExhaustInvert);
        rightEngineUpExhaust.localEulerAngles = UpdateLocalEulerAngles(rightEngineUpExhaust, m_RightEngineUpExhaustCurrentAngle, rightEngineUpExhaustAxis, rightEngineUpExhaustInvert);
        rightEngineDownExhaust.localEulerAngles = UpdateLocalEulerAngles(rightEngineDownExhaust, m_RightEngineDownExhaustCurrentAngle, rightEngineDownExhaustAxis, rightEngineDownExhaustInvert);
        leftTailFlameRoot.localEulerAngles = UpdateLocalEulerAngles(leftTailFlameRoot, m_LeftTailFlameCurrentAngle, leftTailFlameAxis, leftTailFlameAxisInvert);
        rightTailFlameRoot.localEulerAngles = UpdateLocalEulerAngles(rightTailFlameRoot, m_RightTailFlameCurrentAngle, rightTailFlameAxis, rightTailFlameAxisInvert);
    }

    /// <summary>
    /// Reads the Transform's current local Euler angles and overwrites only the component chosen by
    /// rotateAxis with the angle, negated when invert is set. It returns the vector without
    /// applying it, and the caller assigns it. The other two components keep whatever rotation the
    /// model already has.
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
            // Any value other than X or Y lands here, so Z is the fallback.
            currentEulerAngles.z = currentAngle * invertValue;
        }
        return currentEulerAngles;
    }
}

/*
 * Moves the control surfaces and exhaust nozzles of a fighter model from four inputs that
 * WingAnimationInterface stores and Update applies each frame. Each part's angle eases toward a
 * target through Mathf.Lerp with a factor of Time.deltaTime times a damping value.
 * UpdateLocalEulerAngles then writes it onto one chosen local axis with an optional sign flip. The
 * sign of the engine input picks between two modes: at zero or above, rudders follow yaw, flaps
 * retract and nozzles open with throttle; below zero, flaps deploy, nozzles close and the rudders
 * spread apart.
 */
using UnityEngine;

public class F18AnimationSystem : FighterAnimationSystem
{
    public enum RotateAxis
    {
        X,
        Y,
        Z
    }

    /// <summary>
    /// Each part pairs a transform with the local axis it turns on and an invert flag, so axis and
    /// sign are set per part in the inspector rather than fixed in code.
    /// </summary>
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
    public Transform[] leftExhaustArray;
    public RotateAxis leftExhaustsAxis;
    public bool leftExhaustsAxisInvert;
    public Transform[] rightExhaustArray;
    public RotateAxis rightExhaustsAxis;
    public bool rightExhaustsAxisInvert;
    public float leftSlatMaxAngle = 30;
    public float rightSlatMaxAngle = 30;
    public float leftAileronMaxAngle = 15;
    public float rightAileronMaxAngle = 15;
    public float leftFlapMaxAngle = 20;
    public float rightFlapMaxAngle = 20;
    public float leftElevatorMaxAngle = 15;
    public float rightElevatorMaxAngle = 15;
    public float leftRudderMaxAngle = 15;
    public float rightRudderMaxAngle = 15;
    public float leftExhaustsMaxAngle = 15;
    public float rightExhaustsMaxAngle = 15;
    /// <summary>
    /// At 60 fps damping 10 gives a factor near 0.17, so a surface closes about a sixth of the
    /// remaining gap per frame; Mathf.Lerp clamps the factor to 1, so a very long frame snaps
    /// straight to the target.
    /// </summary>
    public float wingsAnimationDamping = 10;
    public float exhaustsAnimationDamping = 5;

    private float m_LeftSlatCurrentAngle;
    private float m_RightSlatCurrentAngle;
    private float m_LeftAileronCurrentAngle;
    private float m_RightAileronCurrentAngle;
    private float m_LeftFlapCurrentAngle;
    private float m_RightFlapCurrentAngle;
    private float m_LeftElevatorCurrentAngle;
    private float m_RightElevatorCurrentAngle;
    private float m_LeftRudderCurrentAngle;
    private float m_RightRudderCurrentAngle;
    private float m_LeftExhaustsCurrentAngle;
    private float m_RightExhaustsCurrentAngle;

    /// <summary>
    /// The latest inputs are held until the next WingAnimationInterface call, so the surfaces keep
    /// easing toward the last command.
    /// </summary>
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
        // The arguments go in the order engine, pitch, yaw, roll, whereas WingAnimationInterface
        // takes yaw before pitch.
        WingAnimationControl(m_EngineInput, m_PitchInput, m_YawInput, m_RollInput);
    }

    public override void WingAnimationInterface(float engineInput, float yawInput, float pitchInput, float rollInput)
    {
        m_EngineInput = engineInput;
        m_PitchInput = pitchInput;
        m_YawInput = yawInput;
        m_RollInput = rollInput;
    }

    public void WingAnimationControl(float engineInput, float pitchInput, float yawInput, float rollInput)
    {
        if (engineInput >= 0)
        {
            //引擎动力>=0时,方向舵随偏航输入转动
            m_LeftRudderCurrentAngle = Mathf.Lerp(m_LeftRudderCurrentAngle, -leftRudderMaxAngle * yawInput,
                Time.deltaTime * wingsAnimationDamping);
            m_RightRudderCurrentAngle = Mathf.Lerp(m_RightRudderCurrentAngle, -rightRudderMaxAngle * yawInput,
                Time.deltaTime * wingsAnimationDamping);
            //襟翼为0
            m_LeftFlapCurrentAngle = Mathf.Lerp(m_LeftFlapCurrentAngle, 0, Time.deltaTime * wingsAnimationDamping);
            m_RightFlapCurrentAngle = Mathf.Lerp(m_RightFlapCurrentAngle, 0, Time.deltaTime * wingsAnimationDamping);
            //发动机加力
            m_LeftExhaustsCurrentAngle = Mathf.Lerp(m_LeftExhaustsCurrentAngle, leftExhaustsMaxAngle * engineInput,
                Time.deltaTime * exhaustsAnimationDamping);
            // The nozzle target is proportional to throttle: engine 0.5 gives 7.5° at the default
            // 15.
            m_RightExhaustsCurrentAngle = Mathf.Lerp(m_RightExhaustsCurrentAngle, rightExhaustsMaxAngle * engineInput,
                Time.deltaTime * exhaustsAnimationDamping);
        }
        else
        {
            //引擎动力<0时,方向舵随偏航输入与引擎动力共同转动
            m_LeftRudderCurrentAngle = Mathf.Lerp(m_LeftRudderCurrentAngle, leftRudderMaxAngle * (-yawInput - engineInput),
                Time.deltaTime * wingsAnimationDamping);
            // Example with yaw 0 and engine -1: the left target is 15 × (0 + 1) = 15° and the
            // right 15 × (0 − 1) = −15°, so the rudders deflect opposite ways and yaw shifts both
            // by the same amount.
            m_RightRudderCurrentAngle =
                Mathf.Lerp(m_RightRudderCurrentAngle, rightRudderMaxAngle * (-yawInput + engineInput),
                    Time.deltaTime * wingsAnimationDamping);
            //襟翼随动
            m_LeftFlapCurrentAngle = Mathf.Lerp(m_LeftFlapCurrentAngle, -leftFlapMaxAngle * engineInput,
                Time.deltaTime * wingsAnimationDamping);
            // Engine -0.5 gives a 10° target for both flaps at the default 20.
            m_RightFlapCurrentAngle = Mathf.Lerp(m_RightFlapCurrentAngle, -rightFlapMaxAngle * engineInput,
                Time.deltaTime * wingsAnimationDamping);
            //发动机闲置
            m_LeftExhaustsCurrentAngle = Mathf.Lerp(m_LeftExhaustsCurrentAngle, 0, Time.deltaTime *
                                                                                   exhaustsAnimationDamping);
            m_RightExhaustsCurrentAngle = Mathf.Lerp(m_RightExhaustsCurrentAngle, 0, Time.deltaTime *
                                                                                     exhaustsAnimationDamping);
        }

        //缝翼随负的俯仰输入与负的引擎动力共同变化
        m_LeftSlatCurrentAngle = Mathf.Lerp(m_LeftSlatCurrentAngle,
            leftSlatMaxAngle * Mathf.Clamp(
                Mathf.Clamp(pitchInput, -1f, 0) + Mathf.Clamp(engineInput, -1f, 0),
                -1f, 0), Time.deltaTime * wingsAnimationDamping);
        // Only negative pitch and negative engine contribute, and their sum is clamped to -1:
        // pitch -0.6 and engine -0.7 give -1.3, clamped to -1, so the target is -30°; positive
        // pitch leaves the slats at 0.
        m_RightSlatCurrentAngle = Mathf.Lerp(m_RightSlatCurrentAngle,
            rightSlatMaxAngle * Mathf.Clamp(
                Mathf.Clamp(pitchInput, -1f, 0) + Mathf.Clamp(engineInput, -1f, 0),
                -1f, 0), Time.deltaTime * wingsAnimationDamping);
        //副翼随横滚输入动
        m_LeftAileronCurrentAngle = Mathf.Lerp(m_LeftAileronCurrentAngle, -leftAileronMaxAngle * rollInput,
            Time.deltaTime * wingsAnimationDamping);
        // The ailerons take opposite signs: roll 1 gives left −15° and right +15°.
        m_RightAileronCurrentAngle = Mathf.Lerp(m_RightAileronCurrentAngle, rightAileronMaxAngle * rollInput,
            Time.deltaTime * wingsAnimationDamping);
        //升降舵仅与俯仰横滚输入相关
        m_LeftElevatorCurrentAngle = Mathf.Lerp(m_LeftElevatorCurrentAngle,
            leftElevatorMaxAngle * (pitchInput - rollInput), Time.deltaTime * wingsAnimationDamping);
        // The pitch and roll mix is not clamped: pitch 0.5 and roll 0.5 give left 0° and right
        // 15°, and pitch 1 with roll 1 gives right 30°, twice the default maximum.
        m_RightElevatorCurrentAngle = Mathf.Lerp(m_RightElevatorCurrentAngle,
            rightElevatorMaxAngle * (pitchInput + rollInput), Time.deltaTime * wingsAnimationDamping);

        //位姿更新
        leftSlat.localEulerAngles =
            UpdateLocalEulerAngles(leftSlat, m_LeftSlatCurrentAngle, leftSlatAxis, leftSlatAxisInvert);
        rightSlat.localEulerAngles =
            UpdateLocalEulerAngles(rightSlat, m_RightSlatCurrentAngle, rightSlatAxis, rightSlatAxisInvert);
        leftAileron.localEulerAngles =
            UpdateLocalEulerAngles(leftAileron, m_LeftAileronCurrentAngle, leftAileronAxis, leftAileronAxisInvert);
        rightAileron.localEulerAngles =
            UpdateLocalEulerAngles(rightAileron, m_RightAileronCurrentAngle, rightAileronAxis, rightAileronAxisInvert);
        leftFlap.localEulerAngles =
            UpdateLocalEulerAngles(leftFlap, m_LeftFlapCurrentAngle, leftFlapAxis, leftFlapAxisInvert);
        rightFlap.localEulerAngles =
            UpdateLocalEulerAngles(rightFlap, m_RightFlapCurrentAngle, rightFlapAxis, rightFlapAxisInvert);
        leftElevator.localEulerAngles =
            UpdateLocalEulerAngles(leftElevator, m_LeftElevatorCurrentAngle, leftElevatorAxis, leftElevatorAxisInvert);
        rightElevator.localEulerAngles = UpdateLocalEulerAngles(rightElevator, m_RightElevatorCurrentAngle,
            rightElevatorAxis, rightElevatorAxisInvert);
        leftRudder.localEulerAngles =
            UpdateLocalEulerAngles(leftRudder, m_LeftRudderCurrentAngle, leftRudderAxis, leftRudderAxisInvert);
        rightRudder.localEulerAngles =
            UpdateLocalEulerAngles(rightRudder, m_RightRudderCurrentAngle, rightRudderAxis, rightRudderAxisInvert);
        // Every nozzle on one side shares the same angle.
        for (var i = 0; i < leftExhaustArray.Length; i++)
        {
            leftExhaustArray[i].localEulerAngles = UpdateLocalEulerAngles(leftExhaustArray[i], m_LeftExhaustsCurrentAngle,
                leftExhaustsAxis, leftExhaustsAxisInvert);
        }

        for (var i = 0; i < rightExhaustArray.Length; i++)
        {
            rightExhaustArray[i].localEulerAngles = UpdateLocalEulerAngles(rightExhaustArray[i], m_RightExhaustsCurrentAngle,
                rightExhaustsAxis, rightExhaustsAxisInvert);
        }
    }

    //Vector3是值类型,先拷贝到局部变量修改,最后再赋值
    public Vector3 UpdateLocalEulerAngles(Transform transformRotate, float currentAngle,
        RotateAxis rotateAxis, bool invert)
    {
        // Starting from the current angles keeps the two unchosen axes at their present values.
        var newLocalEulerAngless = transformRotate.localEulerAngles;
        var invertFactor = 1f; //方向系数
        if (invert)
        {
            invertFactor = -1f;
        }

        if (rotateAxis == RotateAxis.X)
        {
            // Invert only flips the sign, so an angle of 10 on an inverted part becomes -10.
            newLocalEulerAngless.x = currentAngle * invertFactor;
        }
        else if (rotateAxis == RotateAxis.Y)
        {
            newLocalEulerAngless.y = currentAngle * invertFactor;
        }
        else
        {
            // Any axis other than X or Y lands here on Z.
            newLocalEulerAngless.z = currentAngle * invertFactor;
        }

        return newLocalEulerAngless;
    }
}

/*
 * Flies an AI fighter toward a target point using steering inputs set by other code, and drives
 * the tail-flame particles and engine pitch from the same throttle. FlightSystemInterface stores
 * the latest inputs in a Fighter_Controls instance, which keeps them until the next call.
 * FixedUpdate reads those inputs to change speed, rotate and move the transform, while Update
 * reads only the throttle for visuals and sound. Free flight, turned on by the bool overload and
 * off by any steering call, ignores the inputs, levels the nose and eases back to cruising speed.
 */
using System;
using UnityEngine;

public class AIFighterFlightSystem : MonoBehaviour
{
    private Fighter_Controls m_Fighter_Controls = new Fighter_Controls();

    /// <summary>
    /// Speeds are in km/h and are converted to metres per second only when the position is moved.
    /// </summary>
    public float flightMinSpeed = 150f;
    public float flightCruisingSpeed = 600f;
    public float flightMaxSpeed = 2000f;
    /// <summary>
    /// Rotation limits are in degrees per second, and each steering input scales its limit. For
    /// example, a pitch input of 0.5 allows 75 degrees per second with the default of 150.
    /// </summary>
    public float pitchMaxSpeed = 150f;
    public float yawMaxSpeed = 150f;
    public float rollMaxSpeed = 300f;
    /// <summary>
    /// Both rates are multiplied by the frame time to form a Lerp fraction, so speed closes a fixed
    /// share of the remaining gap each step rather than changing at a constant rate.
    /// </summary>
    public float accelerationRate = 0.5f; //加速度
    public float decelerationRate = 1f; //減速度 (與 acceleration 同理)
    private float m_CurrentFlightSpeed;
    private bool m_FreeFlight = false;

    public float tailFlameMaxSpeed = 35f;
    public float tailFlameSpeedDamping = 1f; //tailFlameSpeed (such as fade animation time)
    private float m_TailFlameCurrentSpeed;
    private float m_TailMaterialCurrentAlphaValue;

    public TailFlame[] tailFlames;
    [Serializable]
    public class TailFlame
    {
        public ParticleSystem tailFlameParticleSystem;
        /// <summary>
        /// Filled in TailFlamesInitialize. Unity particle module structs write straight through to
        /// their particle system, so setting startSpeed on this stored copy changes the emitted
        /// particles.
        /// </summary>
        [HideInInspector]
        public ParticleSystem.MainModule tailFlame_PS_MainModle;
        /// <summary>
        /// Captured once at initialization so that each update can restore the original start
        /// colour and reuse the original tint's RGB while only the alpha changes.
        /// </summary>
        public Color TailFlameStartColor { get; set; }
        public Color TailFlameMaterialColor { get; set; }
        public Material TailFlameRenderMaterial { get; set; }
    }

    public EngineSoundInfo engineSoundInfo;
    [Serializable]
    public class EngineSoundInfo
    {
        public AudioSource engineAudioSource;
        public float CurrentPitch { get; set; }
        public float minPitch = 1f;
        public float neutralPitch = 1.2f;
        public float maxPitch = 1.5f;
        public float pitchFadeDamping = 1f;
    }

    private Quaternion m_TargetRotation;
    private bool m_HasBeenInit;

    /// <summary>
    /// For example, the 600 km/h cruising speed becomes 600 × (1 / 3.6) ≈ 166.7 m/s.
    /// </summary>
    public const float MPS_To_KMPH = 3.6f;
    public const float KMPH_To_MPS = 1 / MPS_To_KMPH;


    private void OnEnable()
    {
        if (!m_HasBeenInit)
            return;

        ResetSettings();
    }


    void Start()
    {
        ResetSettings();
        m_HasBeenInit = true;
    }


    private void ResetSettings()
    {
        FlightMotionInitialize();
        TailFlamesInitialize();
        EngineSoundInitialize();
    }


    /// <summary>
    /// Movement runs in FixedUpdate, where Unity's Time.deltaTime returns the fixed step. At a 0.02
    /// s step, cruising speed moves the fighter about 3.3 m per step.
    /// </summary>
    private void FixedUpdate()
    {
        FlightMotionControl();
    }

    private void Update()
    {
        TailFlamesUpdate();
        EngineSoundUpdate();
    }

    /// <summary>
    /// Applies new steering inputs and always leaves free flight, so a caller resumes controlled
    /// flight just by sending inputs. The sign of speedControlInput chooses between accelerating,
    /// decelerating and returning to cruise. The three rotation inputs scale the roll, pitch and
    /// yaw limits.
    /// </summary>
    public void FlightSystemInterface(float speedControlInput, float rollRotationControlInput, 
        float pitchRotationControlInput, float finalRotationControlInput, 
        Vector3 flightTargetPos)
    {
        m_Fighter_Controls.throttleControl = speedControlInput;
        m_Fighter_Controls.rollRotationControl = rollRotationControlInput;
        m_Fighter_Controls.pitchRotationControl = pitchRotationControlInput;
        m_Fighter_Controls.finalRotationControl = finalRotationControlInput;
        m_Fighter_Controls.flightTargetPos = flightTargetPos;
        m_FreeFlight = false;
    }

    /// <summary>
    /// Setting true makes flight, flames and sound ignore the stored inputs until the next steering
    /// call. Setting false resumes with whatever inputs were stored last.
    /// </summary>
    public void FlightSystemInterface(bool activeFreeFlight)
    {
        m_FreeFlight = activeFreeFlight;
    }

    private void FlightMotionInitialize()
    {
        m_Fighter_Controls.throttleControl = 0;
        m_Fighter_Controls.rollRotationControl = 0;
        m_Fighter_Controls.pitchRotationControl = 0;
        m_Fighter_Controls.finalRotationControl = 0;
        m_Fighter_Controls.flightTargetPos = Vector3.zero;
        m_CurrentFlightSpeed = flightCruisingSpeed;
        m_TargetRotation = Quaternion.identity;
        m_FreeFlight = false;
    }

    private void FlightMotionControl()
    {
        if (m_FreeFlight)
        {
            // Free flight ignores the target. The forward vector is flattened onto the horizontal
            // plane, so the fighter keeps its heading but levels out, turning at the pitch limit.
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightCruisingSpeed, Time.deltaTime * accelerationRate);

            Quaternion targetRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up));
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation,
                                                          Time.deltaTime * pitchMaxSpeed);

            transform.position = transform.position + (transform.forward * m_CurrentFlightSpeed * Time.deltaTime * KMPH_To_MPS);
            return;
        }

        //變速控制(Accelerate & Deceleration)
        float speed = m_Fighter_Controls.throttleControl;
        float rollRotationControl = m_Fighter_Controls.rollRotationControl;
        float pitchRotationControl = m_Fighter_Controls.pitchRotationControl;
        float finalRotationControl = m_Fighter_Controls.finalRotationControl;
        Vector3 flightTargetPos = m_Fighter_Controls.flightTargetPos;

        // Only the sign of the throttle matters. For example, at a 0.02 s step with the defaults
        // and positive throttle, the factor is 0.01, so 600 becomes 600 + 0.01 × (2000 − 600) =
        // 614 km/h. Zero throttle returns toward cruise at three quarters of the deceleration
        // rate.
        if (speed > 0)
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightMaxSpeed,
                                            Time.deltaTime * accelerationRate);
        else if (speed < 0)
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightMinSpeed,
                                              Time.deltaTime * decelerationRate);
        else
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightCruisingSpeed,
                                              Time.deltaTime * (decelerationRate * 0.75f));
        //機體旋轉角速度控制(Rotate)
        float rotationZ = rollRotationControl * rollMaxSpeed;
        float rotationX = pitchRotationControl * pitchMaxSpeed;
        float rotationY = finalRotationControl * yawMaxSpeed;


        // Projecting the target direction onto the plane perpendicular to forward leaves only its
        // sideways offset. The up axis must point along that offset before a pitch can bring the
        // nose onto the target.
        Vector3 towardVec = flightTargetPos - transform.position;
        Vector3 towardVecOnRollPlane = Vector3.ProjectOnPlane(towardVec, transform.forward);

        //如果 面朝方向向量 被投影在 飛機轉彎平面 上的 向量大小 大於ㄧ個设定值 (0.05f) 表示 面朝方向向量 並沒有 垂直於 飛機轉彎平面 的法向量
        if (Vector3.ProjectOnPlane(towardVec.normalized, transform.forward).magnitude > 0.05f)
        {
            //(當 朝向 俯角過大時，會產生 水平轉向角速度 衝突造成異常)
            //(Assume的 旋轉 XYZ軸 協調問題)
            if (Vector3.Dot(Vector3.up, towardVec.normalized) < -0.25f)
                m_TargetRotation = Quaternion.FromToRotation(-transform.up, towardVecOnRollPlane);
            else
                m_TargetRotation = Quaternion.FromToRotation(transform.up, towardVecOnRollPlane);

            // Multiplying the from-to rotation on the left of the current rotation gives the roll
            // target in world space. The branch test uses the length of the normalized offset,
            // which equals the sine of the angle between forward and the target. Above 0.05 (about
            // 2.9 degrees) the fighter rolls. When the target is more than about 14.5 degrees
            // below horizontal (dot below −0.25), the fighter rolls its underside, not its top,
            // toward the offset.
            m_TargetRotation *= transform.rotation;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, m_TargetRotation,
                                                      Time.deltaTime * rotationZ);

            //衡量 transform.up 和 toroutVecOnRollPlane 之間 轉過的 大小 
            //(若轉到誤差值很小的時候，等同是垂直了，接下來就進行 transform.up 與 toroutVec 垂直於已解決的轉向平面的 上面當做轉向軸的旋轉)
            if (Mathf.Round(Quaternion.Angle(transform.rotation, m_TargetRotation)) == 0)
            {
                // Reached once the roll is within half a degree, because Round turns anything
                // under 0.5 into 0. The target rotation is recomputed from the new attitude, and
                // the nose then pitches straight toward the target at the pitch rate.
                m_TargetRotation = Quaternion.FromToRotation(transform.forward, towardVec);
                m_TargetRotation *= transform.rotation;
                transform.rotation = Quaternion.RotateTowards(transform.rotation, m_TargetRotation,
                                                          Time.deltaTime * rotationX);
            }
        }
        //表示已經抵達翻滾類動作的最後一個 step ，空間中 左右水平的旋轉問題 其實跟 第一人稱視角的 左右轉 相同，因此 只要從 +Z 的原始視角 轉向 +X 或 -X 的視角 就可以解決空間中的 左右旋轉問題
        else
        {
            // This branch runs when the target lies within about 2.9 degrees of the nose, or
            // equally close to straight behind, because both give a near-zero sideways offset. The
            // fighter then turns directly toward the target at the yaw rate.
            Quaternion targetRotation = Quaternion.LookRotation(towardVec);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation,
                                                          Time.deltaTime * rotationY);
        }


        //機體位置控制(Translate)
        transform.position = transform.position + (transform.forward * m_CurrentFlightSpeed * Time.deltaTime * KMPH_To_MPS);
    }

    /// <summary>
    /// Caches each flame's main module, start colour, renderer material and _TintColor. Reading
    /// Renderer.material gives that renderer its own material instance, so tint changes here affect
    /// only this fighter's flames.
    /// </summary>
    private void TailFlamesInitialize()
    {
        m_TailFlameCurrentSpeed = 0f;

        for (int i = 0; i < tailFlames.Length; i++)
        {
            TailFlame currentTailFlame = tailFlames[i];
            currentTailFlame.tailFlame_PS_MainModle = currentTailFlame.tailFlameParticleSystem.main;

            currentTailFlame.TailFlameStartColor = currentTailFlame.tailFlame_PS_MainModle.startColor.color;
            currentTailFlame.TailFlameRenderMaterial = currentTailFlame.tailFlameParticleSystem.
                GetComponent<ParticleSystemRenderer>().material;
            currentTailFlame.TailFlameMaterialColor = currentTailFlame.TailFlameRenderMaterial.GetColor("_TintColor");

        }
    }

    /// <summary>
    /// Only positive throttle grows the flames: speed rises at ten times the damping and alpha at
    /// one times. Zero throttle, negative throttle and free flight all fade speed at the damping
    /// and fade alpha five times faster. Every flame then receives the same values.
    /// </summary>
    private void TailFlamesUpdate()
    {
        if (m_FreeFlight)
        {
            m_TailFlameCurrentSpeed = Mathf.Lerp(m_TailFlameCurrentSpeed, 0, Time.deltaTime * tailFlameSpeedDamping);
            m_TailMaterialCurrentAlphaValue = Mathf.Lerp(m_TailMaterialCurrentAlphaValue, 0, Time.deltaTime * (tailFlameSpeedDamping * 5f));

            for (int i = 0; i < tailFlames.Length; i++)
            {
                TailFlame currentTailFlame = tailFlames[i];

                currentTailFlame.tailFlame_PS_MainModle.startSpeed = m_TailFlameCurrentSpeed;
                currentTailFlame.tailFlame_PS_MainModle.startColor = currentTailFlame.TailFlameStartColor;
                currentTailFlame.TailFlameRenderMaterial.SetColor("_TintColor", 
                    new Color(currentTailFlame.TailFlameMaterialColor.r, currentTailFlame.TailFlameMaterialColor.g,
                    currentTailFlame.TailFlameMaterialColor.b, m_TailMaterialCurrentAlphaValue));
            }
            return;
        }

        float speed = m_Fighter_Controls.throttleControl;

        if (speed > 0)
        {
            m_TailFlameCurrentSpeed = Mathf.Lerp(m_TailFlameCurrentSpeed, tailFlameMaxSpeed, Time.deltaTime * (tailFlameSpeedDamping * 10f));
            m_TailMaterialCurrentAlphaValue = Mathf.Lerp(m_TailMaterialCurrentAlphaValue, 1, Time.deltaTime * tailFlameSpeedDamping);
        }
        else if (speed < 0)
        {
            m_TailFlameCurrentSpeed = Mathf.Lerp(m_TailFlameCurrentSpeed, 0, Time.deltaTime * tailFlameSpeedDamping);
            m_TailMaterialCurrentAlphaValue = Mathf.Lerp(m_TailMaterialCurrentAlphaValue, 0, Time.deltaTime * (tailFlameSpeedDamping * 5f));
        }
        else
        {
            m_TailFlameCurrentSpeed = Mathf.Lerp(m_TailFlameCurrentSpeed, 0, Time.deltaTime * tailFlameSpeedDamping);
            m_TailMaterialCurrentAlphaValue = Mathf.Lerp(m_TailMaterialCurrentAlphaValue, 0, Time.deltaTime * (tailFlameSpeedDamping * 5f));
        }

        for (int i = 0; i < tailFlames.Length; i++)
        {
            TailFlame currentTailFlame = tailFlames[i];

            currentTailFlame.tailFlame_PS_MainModle.startSpeed = m_TailFlameCurrentSpeed;
            currentTailFlame.tailFlame_PS_MainModle.startColor = currentTailFlame.TailFlameStartColor;
            currentTailFlame.TailFlameRenderMaterial.SetColor("_TintColor",
                new Color(currentTailFlame.TailFlameMaterialColor.r, currentTailFlame.TailFlameMaterialColor.g,
                currentTailFlame.TailFlameMaterialColor.b, m_TailMaterialCurrentAlphaValue));
        }
    }

    /// <summary>
    /// Pitch starts at neutral. The AudioSource is optional; when none is assigned, only the
    /// tracked pitch value is updated.
    /// </summary>
    private void EngineSoundInitialize()
    {
        engineSoundInfo.CurrentPitch = engineSoundInfo.neutralPitch;
        if (engineSoundInfo.engineAudioSource != null)
            engineSoundInfo.engineAudioSource.pitch = engineSoundInfo.neutralPitch;
    }

    /// <summary>
    /// Positive throttle raises the pitch toward maxPitch, negative throttle lowers it toward
    /// minPitch twice as fast, and zero throttle or free flight returns it to neutral. For example,
    /// with damping 1 at 0.016 s per frame, a pitch of 1.2 heading toward 1.5 becomes 1.2 + 0.016 ×
    /// 0.3 ≈ 1.205.
    /// </summary>
    private void EngineSoundUpdate()
    {
        if (m_FreeFlight)
        {
            engineSoundInfo.CurrentPitch = Mathf.Lerp(engineSoundInfo.CurrentPitch, engineSoundInfo.neutralPitch, Time.deltaTime * engineSoundInfo.pitchFadeDamping);

            if (engineSoundInfo.engineAudioSource != null)
                engineSoundInfo.engineAudioSource.pitch = engineSoundInfo.CurrentPitch;
            return;
        }

        float speed = m_Fighter_Controls.throttleControl;

        if (speed > 0)
            engineSoundInfo.CurrentPitch = Mathf.Lerp(engineSoundInfo.CurrentPitch, engineSoundInfo.maxPitch, Time.deltaTime * engineSoundInfo.pitchFadeDamping);

        else if (speed < 0)
            engineSoundInfo.CurrentPitch = Mathf.Lerp(engineSoundInfo.CurrentPitch, engineSoundInfo.minPitch, Time.deltaTime * (engineSoundInfo.pitchFadeDamping * 2f));
        else
            engineSoundInfo.CurrentPitch = Mathf.Lerp(engineSoundInfo.CurrentPitch, engineSoundInfo.neutralPitch, Time.deltaTime * engineSoundInfo.pitchFadeDamping);

        if (engineSoundInfo.engineAudioSource != null)
            engineSoundInfo.engineAudioSource.pitch = engineSoundInfo.CurrentPitch;
    }


    /// <summary>
    /// Holds the latest steering inputs. finalRotationControl scales the yaw limit, and
    /// flightTargetPos is the world point that the rotation logic turns toward.
    /// </summary>
    public class Fighter_Controls
    {
        public float throttleControl;
        public float rollRotationControl;
        public float pitchRotationControl;
        public float finalRotationControl;
        public Vector3 flightTargetPos;
    }
}

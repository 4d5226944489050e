/*
 * A pooled missile smoke trail. While attached to a mount point, it can jitter its particle
 * system's local rotation toward random angles. Once detached, it sets its particle start size to
 * zero and recycles after one particle lifetime, so particles already emitted can fade in place.
 * OnEnable puts back the original start size that Detach zeroed.
 */
using UnityEngine;

public class TrailSmoke : PoolItem , ITrailEffect
{
    public bool openJitterEffect = false;                                                                   //  烟雾是否激活动态效果
    /// <summary>
    /// Degrees per second that the current jitter moves toward its latest random target.
    /// </summary>
    [Tooltip("Speed at which the jitter's angle moves towards a new angle."),] public float jitterSpeed = 90.0f;//烟雾运动速度
    [Tooltip("Maximum angle a new target jitter can be."), Range(0.0f, 90.0f)] public float jitterAngleMax = 5.0f;//控制烟雾变化幅度  
    /// <summary>
    /// New targets per second. For example, 15 picks a new target about every 0.067 s.
    /// </summary>
    [Tooltip("How often a new angle for the jitter to move to is created.")] public float jitterRefreshRate = 15.0f;//控制烟雾变化频率
    private Vector3 m_OriginalEulers;                                       //  烟雾相对于父类的相对角度
    private Vector3 m_NewJitterRot = Vector3.zero;
    private Vector3 m_JitterRot = Vector3.zero;                             //  烟雾相对于父类的倾斜角度
    private float m_JitterEffectTimer;                                      //  烟雾抖动计时器
    /// <summary>
    /// The prefab's constant start lifetime, which is the wait between detaching and recycling.
    /// </summary>
    private float m_RecycleTime;
    private float m_RecycleTimer;
    private ParticleSystem m_ParticleSystem;                                //  粒子
    private ParticleSystem.MainModule m_ParticleSystem_MainModule;          //  粒子的主模块对象:默认粒子系统第0 个模块:每一个模块有每一个独立的功能
    private ParticleSystem.MinMaxCurve m_ParticleSystem_MinMaxCurve_Original;  //      烟雾粒子系统变量初始化 

    private void Awake()
    {
        m_ParticleSystem = GetComponentInChildren<ParticleSystem>();                                       //      获得烟雾的粒子系统
        m_ParticleSystem_MainModule = m_ParticleSystem.main;                                                //      粒子系统的主模块
        m_ParticleSystem_MinMaxCurve_Original = m_ParticleSystem_MainModule.startSize;                      //      初始化的粒子系统大小
        m_RecycleTime = m_ParticleSystem_MainModule.startLifetime.constant;                                 //      记录烟雾粒子系统一开始生成时候的时间
        // The base angles are recorded only if jitter is on at Awake. Turning jitter on later uses
        // zero as the base.
        if (openJitterEffect)
        {
            m_OriginalEulers = m_ParticleSystem.transform.localEulerAngles;                                 //      记录粒子相对于自己父类的角度
        }
    }

    /// <summary>
    /// Initialize the smoke trail effect.
    /// </summary>
    private void OnEnable()
    {
        if (openJitterEffect)
        {
            m_JitterEffectTimer = Time.time;                                                                    //      打开烟雾移动效果计时器
            // Clears the jitter left over from the previous use, so the smoke starts straight.
            m_NewJitterRot = m_JitterRot = Vector3.zero;
        }
        // Puts back the start size that Detach set to zero on the previous use.
        m_ParticleSystem_MainModule.startSize = m_ParticleSystem_MinMaxCurve_Original;                          //  烟雾粒子系统恢复成初始化状态
        // If the smoke is never attached, this stamp still starts its recycle timer.
        m_RecycleTimer = Time.time;                                                                             //      记录开始的时间
    }

    private void Update()
    {
        if (transform.parent != null)                                                                           //      如果烟雾的父组件是挂载点，那么就将【装备当中的装备】烟雾控制起来，否则就从当前位置回池烟雾
        {
            #region  默认不执行这里:需要打开烟雾动态效果开关
            if (openJitterEffect)
            {
                // Rotational jitter smoke effect.
                if (Time.time - m_JitterEffectTimer >= 1.0f / jitterRefreshRate)                                //  根据开关来控制烟雾移动的刷新速度
                {
                    m_JitterEffectTimer = Time.time;                                                            //      控制越大，烟雾移动的开始时间越小，相应的速度就会越快
                    m_NewJitterRot.x = Random.Range(-jitterAngleMax, jitterAngleMax);
                    m_NewJitterRot.y = Random.Range(-jitterAngleMax, jitterAngleMax);
                    m_NewJitterRot.z = Random.Range(-jitterAngleMax, jitterAngleMax);
                }
                // For example, at 90 degrees per second and a 0.02 s frame, the jitter moves up to
                // 1.8 degrees toward its target.
                m_JitterRot = Vector3.MoveTowards(m_JitterRot, m_NewJitterRot, jitterSpeed * Time.deltaTime);
                // The jitter is added on top of the recorded base angles, so the rotation never
                // drifts away from them.
                m_ParticleSystem.transform.localEulerAngles = m_OriginalEulers + m_JitterRot;
            }
            #endregion
        }
        else
        {
            // Waits one particle lifetime after Detach, so the last particles emitted before
            // detaching have died out by recycle time.
            if (Time.time - m_RecycleTimer >= m_RecycleTime)                                                    // 如果  当前烟雾到【设定当前烟雾长度】还需要一段时间 或者 当前时间 - 烟雾开始生成的时间 >= 设定的烟雾时间，那么直接自动回池
                Recycle();
        }
    }

    public void Attach(Transform parent)
    {
        transform.SetParent(parent);                                                                            //  如果挂载后，飞机的烟雾是挂载的，提供打开。如果飞机的烟雾接触挂载了，那么当前烟雾会附着在当前挂载的装备走动
    }
    public void Detach()
    {
        // Leaves the smoke in the world where the missile ended.
        transform.SetParent(null);                                                                              //  解除挂载，那么烟雾脱离飞机，留在原地慢慢消失
        m_RecycleTimer = Time.time;                                                                             //      记录当前销毁的时间
        // New particles are emitted at size zero, while those already alive keep their size until
        // they expire.
        m_ParticleSystem_MainModule.startSize = 0;                                                              //      从刚开始，烟雾慢慢消失
    }
}

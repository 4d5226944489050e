/*
 * A pooled missile that is hung on a parent with Load and released with Launch. After an optional
 * gravity drop it activates: it reads its forward speed, spawns trail effects, starts its sounds
 * and opens its collision segment. From then on, FixedUpdate steers it toward the target by
 * pursuit or lead, within its turn rate, and speeds it up while the motor runs. Update clears a
 * target that has gone inactive, self-destructs after autoDestroyTime, and raycasts from the last
 * collision point to the current one. A hit spawns the first matching impact effect, damages any
 * LifeSystem above the hit collider, and destroys the missile. MissileDestroy puts back the
 * collision mask, detaches the trails, stops the sounds and recycles the missile. OnEnable clears
 * the flight state for the next use.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Missile : PoolItem
{
    /// <summary>
    /// The prefab and mount point are set in the inspector. Start fills trailPool, ActiveMissile
    /// fills the handler, and TrailEffectDetach clears it again.
    /// </summary>
    [System.Serializable]
    public class TrailEffectInfo
    {
        public PoolItem         trail = null;                                   //  拖尾效果预制体
        public Transform        trailMountPoint = null;                         //  拖尾效果挂载点
        public Pool             trailPool { get; set; }                         //  拖尾效果池
        public ITrailEffect     trailEffectComponentHandler { get; set; }       //  拖尾效果脚本组件句柄
    }

    /// <summary>
    /// On a hit, the entries are scanned in order, and only the first whose hitMatchLayer contains
    /// the hit layer spawns its effect.
    /// </summary>
    [System.Serializable]
    public class HitEffectInfo
    {
        public PoolItem         effect = null;                                  //  撞击效果预制体
        public LayerMask        hitMatchLayer;                                  //  撞击匹配图层
        public Pool             effectPool { get; set; }                        //  撞击效果池
    }

    [System.Serializable]
    public class SelfDestructEffectInfo
    {
        public PoolItem         effect = null;                                  //  自毁效果预制体
        public Pool             effectPool { get; set; }                        //  自毁效果池
    }

    /// <summary>
    /// Pursuit aims at where the target is now. Lead aims at a predicted intercept point built from
    /// the target's per-step movement.
    /// </summary>
    public enum GuidanceType
    {
        Pursuit,                                                                //  导引方式:追踪
        Lead                                                                    //  导引方式:提前量
    }
    public GuidanceType guidanceType = GuidanceType.Pursuit;                        //  导弹导引方式
    public string tagWhenLoaded = "Untagged";                                       //  导弹未发射时的物体标签
    public string tagWhenLaunched = "Missile";                                      //  导弹发射后的物体标签
    /// <summary>
    /// Compared with the angle between the missile's forward axis and the line to the target, which
    /// runs from 0 to 180. Lead guidance also uses 0.9 of this value, in radians, as the largest
    /// turn from line of sight toward the intercept point.
    /// </summary>
    public float sightViewAngle = 120.0f;                                           //  导引头视线范围(角度)
    public float sightDistance = 20000;                                             //  导引头视线距离
    /// <summary>
    /// Acceleration applies while the time since activation is at most this value. Zero or less
    /// means no acceleration, so the missile keeps its launch speed.
    /// </summary>
    public float motorLifetime = 3.0f;                                              //  导弹发动机运作时间,在此之后发动机停止加速
    public float acceleration = 15.0f;                                              //  导弹连续加速度
    public float turnRate = 45.0f;                                                  //  导弹最大转弯角速度
    /// <summary>
    /// Given in the missile's local axes and added to the carrier's velocity, but only when
    /// dropDelay is above zero.
    /// </summary>
    public Vector3 EjectVelocity = Vector3.zero;                                    //  导弹弹射初速度(导弹自身坐标系)
    /// <summary>
    /// Seconds of gravity fall after Launch before activation. Zero or less activates on the first
    /// FixedUpdate after launch.
    /// </summary>
    public float dropDelay = 0.33f;                                                 //  导弹下坠延迟,之后导弹激活
    /// <summary>
    /// Measured from activation, not from launch. Tracking cannot start before it has passed.
    /// </summary>
    public float trackDelay = 0.25f;                                                //  导弹导引头激活延迟
    /// <summary>
    /// Measured from launch, so the drop phase counts toward it.
    /// </summary>
    public float autoDestroyTime = 10.0f;                                           //  导弹自动销毁时间
    public int hitAttackTargetDamage = 10;                                          //  导弹碰撞攻击目标伤害值
    public LayerMask collisionDetectLayer = -1;                                     //  导弹碰撞图层
    public Transform collisionDetectPoint;                                          //  导弹碰撞检测点(不设置则使用导弹中心点)
    public Transform attachPoint;                                                   //  挂载点(不设置则使用导弹中心点)
    private GameObject m_Owner = null;                                              //  持有弹药的飞机
    /// <summary>
    /// The inspector mask as it was at Awake. It is copied back into collisionDetectLayer after
    /// each use.
    /// </summary>
    private LayerMask m_CollisionDetectLayer;
    private Rigidbody m_Rigidbody = null;                                           //  刚体组件
    private bool m_IsLaunched = false;                                              //  是否已经发射
    private float m_LaunchTime = 0.0f;                                              //  发射时间(也即脱离挂点时间)
    private Vector3 m_LaunchVelocity = Vector3.zero;                                //  发射速度
    private bool m_IsActivated = false;                                             //  导引头是否已激活
    private float m_ActivateTime = 0.0f;                                            //  导引头激活时间
    /// <summary>
    /// The world position of the collision point at the last check. Each Update raycasts from here
    /// to the current point.
    /// </summary>
    private Vector3 m_PreviousPosition;                                             //  记录前一码数,用于碰撞检测
    private float m_LaunchSpeed = 0;                                                //  具有初速度时，导弹飞行速度
    private float m_MissileSpeed = 0;                                               //  实时导弹飞行速度
    private GameObject m_AttackTarget = null;                                       //  锁定目标    
    private bool m_AttackTargetTracking = false;                                    //  是否锁定目标
    private Vector3 m_AttackTargetPreviousPosition;                                 //  记录目标前一帧点位置
    private Quaternion m_GuidedRotation;                                            //  导弹朝向
    /// <summary>
    /// Floor on the estimated speed when computing intercept time, so a near-zero speed cannot make
    /// the time blow up.
    /// </summary>
    const float MINIMUM_GUIDE_SPEED = 1f;                                           //  导弹导引的速度
    /// <summary>
    /// A hit and a timeout can both fire in the same Update. The lock makes the mask restore and
    /// Recycle run once.
    /// </summary>
    private bool m_DestroyLock = false;                                             //  导弹销毁锁:用于锁住导弹多次销毁的问题

    /// <summary>
    /// Read-only outside. It is set by Launch and cleared by OnEnable or CheckAttackTarget.
    /// </summary>
    public  GameObject AttackTarget 
    { 
        get                                                                             //  目标攻击对象,提供外部设置:当导弹锁定目标后要攻击时使用
        { 
            return m_AttackTarget; 
        }
    }
    public  bool AttackTargetTracking                                               //  是否锁定目标
    {
        get
        {
            return m_AttackTargetTracking;
        }
    }

    #region  导弹效果-拖尾效果|撞击效果|自毁效果
    [Header("Effect Setting")]
    public TrailEffectInfo[]                trailEffectInfoArray;                   //  导弹拖尾效果组
    public HitEffectInfo[]                  hitEffectInfoArray;                     //  导弹击中效果组
    public SelfDestructEffectInfo           selfDestructEffectInfo;                 //  自毁效果
    /// <summary>
    /// Only the timeout path spawns the self-destruct effect. A hit spawns hit effects instead.
    /// </summary>
    public bool                             playSelfDestructEffect = false;
    #endregion    

    #region  导弹效果-音效
    public AudioMixerGroup                  mixerGroup;

    public AudioClip                        fireClip;
    public float                            fireVolume = 1;                         //  开火音量
    public float                            fireMinDistance = 25;                   //  开火音量范围 
    public float                            fireMaxDistance = 500;                  //  开火音量范围
    private AudioSource                     m_FireSource;                           //  发射音效
    private int                             m_FireClipIndex;                        //  开火轨迹编号

    public AudioClip                        loopClip;
    public float                            loopVolume = 1;                         //  运动音效
    public float                            loopMinDistance = 25;                   //  运动音量范围 
    public float                            loopMaxDistance = 500;                  //  运动音量范围
    private AudioSource                     m_LoopSource;                           //  运动音效
    #endregion

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // The configured mask, which MissileDestroy and ResetCollisionDetectLayer put back.
        m_CollisionDetectLayer = collisionDetectLayer;
        #region  设置发射音效
        if (fireClip != null)
        {
            // Sources are added only for assigned clips. Play and Stop later null-check them, so
            // either clip may be left empty.
            m_FireSource = gameObject.AddComponent<AudioSource>();
            m_FireSource.clip = fireClip;
            m_FireSource.minDistance = fireMinDistance;
            m_FireSource.maxDistance = fireMaxDistance;
            m_FireSource.playOnAwake = false;
            m_FireSource.loop = false;
            m_FireSource.dopplerLevel = 0;
            // spatialBlend 1 makes the sound fully 3D, so the min and max distances control how it
            // falls off.
            m_FireSource.spatialBlend = 1f;
            m_FireSource.volume = fireVolume;
            m_FireSource.pitch = 1.0f;
            m_FireSource.dopplerLevel = 0.0f;
            m_FireSource.outputAudioMixerGroup = mixerGroup;
        }
        #endregion

        #region  设置运动音效
        if (loopClip != null)
        {
            m_LoopSource = gameObject.AddComponent<AudioSource>();
            m_LoopSource.clip = loopClip;
            m_LoopSource.minDistance = loopMinDistance;
            m_LoopSource.maxDistance = loopMaxDistance;
            m_LoopSource.playOnAwake = false;
            // Loops for the whole powered flight until MissileDestroy stops it.
            m_LoopSource.loop = true;
            m_LoopSource.dopplerLevel = 1;
            m_LoopSource.volume = loopVolume;
            m_LoopSource.spatialBlend = 1f;
            m_LoopSource.dopplerLevel = 0.0f;
            m_LoopSource.outputAudioMixerGroup = mixerGroup;
        }
        #endregion
    }

    private void Start()
    {
        // The rigidbody never takes part in physical collisions. Hits are found only by the
        // raycast in CollisionDetectUpdate.
        m_Rigidbody.detectCollisions = false;                                       //  开始导弹刚体不检测碰撞

        // Start runs once per object, so the pools found here stay valid across every reuse from
        // the pool. Every trail entry must have a prefab.
        foreach(TrailEffectInfo each in trailEffectInfoArray)
        {
            each.trailPool = PoolManager.GetInstance().GetPool_AutoCreate(each.trail);          //      获得拖尾效果池
            each.trailEffectComponentHandler = null;                                            //      关闭拖尾效果脚本句柄
        }
        foreach(HitEffectInfo each in hitEffectInfoArray)
        {
            each.effectPool = PoolManager.GetInstance().GetPool_AutoCreate(each.effect);        //      获得撞击效果池
        }
        // Fetched even when playSelfDestructEffect is false, so the effect prefab is needed either
        // way.
        selfDestructEffectInfo.effectPool = PoolManager.GetInstance().GetPool_AutoCreate(selfDestructEffectInfo.effect);    //      获得自毁效果池
    }

    /// <summary>
    /// Runs on every reactivation from the pool and returns the missile to its unlaunched,
    /// unactivated, untracked state. The collision mask is not restored here; MissileDestroy or
    /// ResetCollisionDetectLayer does that.
    /// </summary>
    private void OnEnable()
    {
        m_AttackTarget = null;
        m_IsLaunched = false;                                                       //  重置为未发射状态
        m_LaunchTime = 0.0f;                                                        //  重置发射时间
        m_LaunchVelocity = Vector3.zero;
        m_IsActivated = false;                                                      //  重置导弹为未激活状态
        m_ActivateTime = 0.0f;                                                      //  重置导弹激活时间
        m_AttackTargetTracking = false;                                             //  重置为未锁定目标状态
        m_AttackTargetPreviousPosition = Vector3.zero;                              //  目标清零
        m_LaunchSpeed = 0;
        m_MissileSpeed = 0;
        m_GuidedRotation = Quaternion.identity;
        m_Rigidbody.useGravity = false;                                             //  开始时先关闭刚体重力，不受导弹挂载武器重力的影响
        // Kinematic while carried, so the missile follows its parent exactly until Launch makes it
        // dynamic.
        m_Rigidbody.isKinematic = true;                                             //  设置刚体为运动状态，不受物理影响
        foreach(TrailEffectInfo each in trailEffectInfoArray)
        {
            each.trailEffectComponentHandler = null;                                //  关闭拖尾效果脚本句柄
        }
        // Reopened here so the next use can be destroyed again.
        m_DestroyLock = false;
    }

    /// <summary>
    /// Activation is checked first so that guidance and movement can act in the same step the
    /// missile comes alive. Guidance sets the target rotation before movement turns toward it.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_IsLaunched == false)                                                  //  如果导弹还没有发射，无需制导
            return;

        CheckMissileActive();                                                       //  检测导弹激活:开始启动导弹发动机
        MissileGuidance();                                                          //  制导
        MissileMovement();                                                          //  运动
    }

    /// <summary>
    /// Runs only after activation, so the timeout and collision checks never run during the drop
    /// phase or while the missile is carried.
    /// </summary>
    private void Update()
    {
        if (m_IsLaunched == false || m_IsActivated == false)
            return;
        CheckAttackTarget();                                                        //  检查目标
        AutoDestroyUpdate();                                                        //  自动销毁更新
        CollisionDetectUpdate();                                                    //  碰撞检测更新
    }

    #region  导弹使用方法加载|发射
    /// <summary>
    /// Needs a non-null owner, because its layer is read at once.
    /// </summary>
    public void Load(GameObject owner /*发射者*/, Transform parent)
    {
        m_Owner = owner;
        // Clears the owner's layer bit so the ray never hits the launching aircraft. For example,
        // owner layer 9 clears bit 512. The configured mask must be put back before reuse, because
        // the mask survives pooling.
        collisionDetectLayer &= ~(1 << m_Owner.layer);                              //  设置碰撞检测时不检查导弹持有者
        // Also clears the missile's own layer, so the ray never stops on this missile.
        collisionDetectLayer &= ~(1 << gameObject.layer);                           //  设置碰撞检测时不检查导弹本身
        transform.SetParent(parent);
        // Places the missile by the inverse of the attach point's local pose so the attach point,
        // rather than the pivot, meets the parent.
        if (attachPoint != null)                                                    //  按挂载点的相反偏移放置导弹
        {
            transform.localRotation = Quaternion.Inverse(attachPoint.localRotation);
            // For example, an attach point at local (0, 0.2, 0) with no rotation puts the missile
            // at local (0, -0.2, 0), with the attach point on the parent's origin.
            transform.localPosition = transform.localRotation * -attachPoint.localPosition;
        }
        m_Rigidbody.useGravity = false;                                             //  挂载后的导弹不受任何物理的影响
        m_Rigidbody.isKinematic = true;                                             //  挂载后的导弹设置为运动刚体
        gameObject.tag = tagWhenLoaded;                                             //  设置导弹标签
    }

    /// <summary>
    /// A null attackTarget is allowed. Guidance then never tracks, and the missile flies straight
    /// along its heading.
    /// </summary>
    public void Launch(Vector3 /*发射母机的速度*/ basicVelocity, GameObject /*目标攻击对象*/ attackTarget)
    {
        transform.SetParent(null);                                                  //           脱离飞机挂载点
        m_AttackTarget = attackTarget;                                              //           锁定目标
        m_IsLaunched = true;                                                        //           开始导弹发射状态
        m_LaunchTime = Time.time;                                                   //           记录发射时间--(也即脱离挂点时间)
        m_LaunchVelocity = basicVelocity;                                           //           记录发射速度
        m_Rigidbody.isKinematic = false;                                            //  发射后的导弹设置为物理刚体
        // Without a drop delay, the rigidbody velocity is not set here. Activation instead takes
        // its forward speed from basicVelocity.
        if (dropDelay > 0f)                                                         //           使用下坠延迟
        {                                                                                                       
            m_Rigidbody.useGravity = true;                                          //           开启延迟下坠效果
            // Combines the carrier's velocity with the local eject velocity turned into world
            // space, and then gravity acts until activation.
            m_Rigidbody.velocity = basicVelocity + transform.TransformDirection(EjectVelocity);//  设置初速度：发射之前的飞机速度和导弹发射之后弹射速度
        }        
        gameObject.tag = tagWhenLaunched;                                           //           设置发射导弹标签
    }

    /// <summary>
    /// Public path that restores the configured mask, for callers that reset a missile outside
    /// MissileDestroy.
    /// </summary>
    public void ResetCollisionDetectLayer()                                         //  当导弹重置时进行碰撞检测图层重置
    {
        collisionDetectLayer = m_CollisionDetectLayer;                                  //  导弹碰撞图层因为相对于每一架不同飞机更改蛙反，需要重设
    }

    #endregion

    #region  导弹导引|运动
    /// <summary>
    /// 导弹导引:查看导弹是否可以启动,启动之后则进行导引进制
    /// </summary>
    private void MissileGuidance()
    {
        // Without a target or activation, tracking is forced off, so MissileMovement stops turning
        // the missile.
        if (m_AttackTarget == null || m_IsActivated == false)                       //  没有攻击的目标 或 导弹没有激活：关闭导弹追踪系统
        {
            m_AttackTargetTracking = false;
            return;
        }
        Vector3 attackTargetNormalizedDirection;                                              //  被攻击者朝向
        float attackTargetAngle;
        float attackTargetDistance;
        attackTargetNormalizedDirection = (m_AttackTarget.transform.position - transform.position).normalized;
        attackTargetAngle = Mathf.Abs(Vector3.Angle(transform.forward, attackTargetNormalizedDirection));
        attackTargetDistance = Vector3.Distance(m_AttackTarget.transform.position, transform.position);

        // Until trackDelay has passed since activation, tracking stays off. The target position is
        // still sampled so that the first lead estimate spans just one step.
        if (Time.time - m_ActivateTime > trackDelay)                            //  如果导弹激活时间大于导引头追踪延迟时间，并且导弹离攻击目标的夹角小于导弹的追踪夹角，并且导弹离攻击目标在导弹的视线范围之内
        {
            // Re-evaluated each step, so the lock can be lost and regained. For example, with 120,
            // a target 100 degrees off the nose is tracked, but one 130 degrees off is not.
            if (attackTargetAngle < sightViewAngle && attackTargetDistance < sightDistance)
            {
                m_AttackTargetTracking = true;                                  //  打开导弹锁定跟踪系统
            }
            else                                                                //  否则就关系导弹追踪系统
            {
                m_AttackTargetTracking = false;
            }
        }
        else
        {                                                                       //  那其他情况，都关闭导弹追踪系统
            m_AttackTargetTracking = false;
            m_AttackTargetPreviousPosition = m_AttackTarget.transform.position;
            return;
        }

        if (m_AttackTargetTracking == false)                                    //  如果没有打开导弹追踪系统，那么直接退出导弹导引系统
        {
            m_AttackTargetPreviousPosition = m_AttackTarget.transform.position;
            return;
        }

        #region   当导弹追踪系统导引头启动之后，则开始预判导引系统启动
        //  Pursuit：追击导弹：朝着目标的位置追击
        if (guidanceType == GuidanceType.Pursuit)                                   //  使用追踪方式计算
        {
            // Pursuit aims straight along the current line of sight, keeping the missile's own up
            // as the roll reference.
            m_GuidedRotation = Quaternion.LookRotation(attackTargetNormalizedDirection, transform.up);
            return;     // If missile with pursuit guidance type, finish method here. 
        }

        //  Lead：导弹预判方式
        var targetVelocityEstimated = (m_AttackTarget.transform.position - m_AttackTargetPreviousPosition) / Time.deltaTime;          //  估计目标速度
        // Takes the smaller of the top speed the motor can give and current speed plus
        // acceleration times time since activation. For example, launch 200, acceleration 15 and
        // motor 3 give a cap of 245. A current speed of 215 at 1 s gives 230, so 230 is used.
        var missileVelocityEstimated = Mathf.Min((m_LaunchSpeed + acceleration * motorLifetime), m_MissileSpeed + acceleration * (Time.time - m_ActivateTime));   //  估计导弹速度
        // For example, 1150 units at an estimated 230 gives an intercept time of 5 s.
        var interceptTime = attackTargetDistance / Mathf.Max(missileVelocityEstimated, MINIMUM_GUIDE_SPEED);              //  使用导弹的估计速度，估计击中目标时间
        // The vector from the missile to where the target should be at intercept. At 100 units per
        // second over 5 s, that point lies 500 units ahead of the target.
        var interceptPoint = m_AttackTarget.transform.position + (targetVelocityEstimated * interceptTime) - transform.position;        //  估计导弹需要击中目标的方向
        // With the magnitude change at zero, the result stays a unit vector. It swings from the
        // line of sight toward the intercept by at most 0.9 times sightViewAngle, which is 108
        // degrees with the default.
        attackTargetNormalizedDirection = Vector3.RotateTowards(attackTargetNormalizedDirection, interceptPoint.normalized, sightViewAngle * Mathf.Deg2Rad * 0.9f /*这里乘以倍数放在溢出角度范围，导弹追踪范围最多180度*/, 0f);
        m_GuidedRotation = Quaternion.LookRotation(attackTargetNormalizedDirection, transform.up);                        //  根据得到的目标方向，得到指向目标位置的导弹下一帧朝向
        // Stored for the next step's one-step velocity estimate, which divides by the fixed step
        // because this runs in FixedUpdate. Steps without tracking update it too.
        m_AttackTargetPreviousPosition = m_AttackTarget.transform.position;
        #endregion

    }
    /// <summary>
    /// 导弹过程中的运动系统
    /// </summary>
    private void MissileMovement()
    {
        if (m_IsLaunched == false || m_IsActivated == false)
            return;
        #region  1、旋转、更改导弹当前朝向
        if (m_AttackTargetTracking == true)                                                                                         //  打开导弹锁定跟踪系统
        {
            // Turns by at most turnRate degrees per second. For example, 45 at a 0.02 s step is
            // 0.9 degrees per step.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, m_GuidedRotation, turnRate * Time.deltaTime);    //  根据速度更改导弹当前朝向为新的往目前位置增量计算后的方向
        }
        #endregion

        // Speed rises linearly while the motor runs and then holds. For example, 200 + 15 × 3
        // gives 245.
        if (motorLifetime > 0f && Time.time - m_ActivateTime <= motorLifetime)                      //  如果导弹发动机还没有走完发动机设定的总时长
        {
            m_MissileSpeed += acceleration * Time.deltaTime;                                        //  让导弹当前速度逐渐增加，直到导弹发动机结束   
        }
        // Overwrites the whole velocity every step, so the missile moves only along its nose.
        // Gravity is already off from activation.
        m_Rigidbody.velocity = transform.forward * m_MissileSpeed;                                  //  刚体速度刷新为导弹的正前向方向乘以当前时刻导弹速度
    }
    #endregion

    #region  导弹激活|碰撞检测|启动|摧毁
    /// <summary>
    /// 检测导弹激活
    /// </summary>
    private void CheckMissileActive()
    {
        // Called every FixedUpdate after launch, but it does its work only once, on the step that
        // activates the missile.
        if (m_IsActivated)                                                      //  如果导弹已经激活，那么直接退出函数
            return;
        #region  1、让导弹的导引头自动启动
        if (dropDelay > 0f)                                                     //  使用下坠延迟
        {
            if (Time.time - m_LaunchTime > dropDelay)                           //  如果 当前时间 - 导弹发射时间 大于 设定的【下坠延迟】，则自动启动导弹---开始启动导弹动力结构
            {
                ActiveMissile();
            }
        }
        else
        {
            ActiveMissile();
        }
        #endregion
    }
    /// <summary>
    /// 启动导弹
    /// </summary>
    private void ActiveMissile()
    {
        // The activation time starts the trackDelay and motorLifetime clocks.
        m_IsActivated = true;                                                           //  标记导弹激活状态
        m_ActivateTime = Time.time;
        // After a drop, the speed is the rigidbody's velocity along the nose. Without a drop, the
        // rigidbody was never given a velocity, so the carrier velocity along the nose is used
        // instead.
        if (dropDelay > 0f)                                                             //  使用下落延迟
            m_LaunchSpeed = transform.InverseTransformDirection(m_Rigidbody.velocity).z;//  计算获得导弹的飞行Z（沿导弹forward方向）的速度（当前速度）
        else
            m_LaunchSpeed = transform.InverseTransformDirection(m_LaunchVelocity).z;//  根据导弹当前的状况计算导弹z轴的当前速度 = 当前刚体的线速度 * 当前导弹自身z轴的方向向量
        m_MissileSpeed = m_LaunchSpeed;
        // Gravity is used only during the drop. Once active, MissileMovement sets the velocity
        // directly.
        m_Rigidbody.useGravity = false;
        if (m_AttackTarget != null)
        {
            // Seeds the previous target position so that lead guidance has a starting sample.
            m_AttackTargetPreviousPosition = m_AttackTarget.transform.position; //  更新目标地址
        }
        #region  导弹拖尾效果绑定
        foreach (var each in trailEffectInfoArray)
        {
            Transform effectMountTransform = each.trailMountPoint;
            // The spawned trail must carry an ITrailEffect on its root object, and each entry
            // needs a mount point.
            ITrailEffect trailEffectComponent = each.trailPool.SpawnGameObjectPoolItem(effectMountTransform.position, effectMountTransform.rotation).GetComponent<ITrailEffect>();      //      导弹发射的时候，启动拖尾效果
            each.trailEffectComponentHandler = trailEffectComponent;                                                                    //      绑定得到的生成的拖尾效果组件
            each.trailEffectComponentHandler.Attach(effectMountTransform);                                                              //      导弹发射时，绑定拖尾效果
        }
        #endregion

        #region
        if (m_FireSource != null)
            m_FireSource.Play();
        if (m_LoopSource != null)
            m_LoopSource.Play();
        #endregion

        #region  碰撞检测导弹【启动】
        // Opens the collision segment at the current position, so the first ray doesn't stretch
        // back to a position left over from a previous use.
        CollisionDetectInit();                                                  //  初始位置记录
        #endregion
    }
    
    /// <summary>
    /// 初始碰撞探测器
    /// </summary>
    private void CollisionDetectInit()
    {
        if (collisionDetectPoint != null)
        {
            m_PreviousPosition = collisionDetectPoint.position;
        }
        else
        {
            m_PreviousPosition = transform.position;
        }
    }
    /// <summary>
    /// 更新碰撞探测器
    /// </summary>
    private void CollisionDetectUpdate()
    {
        // Sweeps the straight segment covered since the last Update, so a missile moving far in
        // one frame still detects thin colliders.
        Vector3 currentPosition;                                                            //  绝对位置
        if (collisionDetectPoint != null)                                 
        {
            currentPosition = collisionDetectPoint.position;                                //  获得碰撞检测点位置
        }
        else                                                            
        {
            currentPosition = transform.position;                                           //  获得导弹控制器位置
        }
        Vector3 direction = currentPosition - m_PreviousPosition;
        Vector3 normalDirection = direction.normalized;                                 //  导弹目前朝向
        float rayLength = direction.magnitude;                                          //  朝向距离
        #region  开始发射检测及其检测后的后续处理
        //  检测是否碰撞
        bool isHit = Physics.Raycast(m_PreviousPosition, normalDirection, out RaycastHit hit, rayLength, collisionDetectLayer, QueryTriggerInteraction.Ignore);
        // Updated before the hit is handled, so the next segment starts here whatever happens.
        m_PreviousPosition = currentPosition;                                           //  记录当前位置
        if (isHit)     
        {
            //  发生碰撞，收集碰撞数据
            Vector3 hitPosition = hit.point;                                            //  碰撞位置
            Vector3 hitNormal = hit.normal;                                             //  碰撞点法向量
            int hitLayer = hit.transform.gameObject.layer;                              //  碰撞对象图层
            //  设置碰撞效果:触发时进行效果播放处理,并且自动是是否自动回池
            foreach(HitEffectInfo each in hitEffectInfoArray)
            {
                // Only the first matching entry spawns an effect.
                if (each.hitMatchLayer.Contains(hitLayer))                              //  碰撞的对象在碰撞图层匹配之列
                {
                    // Placed 1.5 units off the surface along the normal, facing outward from it.
                    each.effectPool.SpawnGameObjectPoolItem(hitPosition + hitNormal * 1.5f, Quaternion.LookRotation(hitNormal));
                    break;
                }
            }
            // Searches the hit object and its parents, so a hit on a child collider still damages
            // the LifeSystem above it.
            LifeSystem lifeSystem = hit.transform.gameObject.GetComponentInParent<LifeSystem>();
            if (lifeSystem != null)
            {
                lifeSystem.ReduceLife(hitAttackTargetDamage);
            }
            // Destroys the missile on any hit in the mask, whether or not a LifeSystem was found.
            MissileDestroy();
        }
        #endregion
    }
    /// <summary>
    /// 检测时间,判断是否自动销毁
    /// </summary>
    private void AutoDestroyUpdate()
    {
        // For example, launched at 5 s with autoDestroyTime 10, the missile is destroyed on the
        // first active Update after 15 s.
        if (Time.time - m_LaunchTime > autoDestroyTime)
        {
            if (playSelfDestructEffect == true)
            {
                selfDestructEffectInfo.effectPool.SpawnGameObjectPoolItem(transform.position, transform.rotation);
            }
            MissileDestroy();
        }
    }
    /// <summary>
    /// 導彈銷毀
    /// </summary>
    private void MissileDestroy()
    {
        // Makes a second call in the same Update, from a timeout and a hit together, do nothing.
        if (m_DestroyLock == true)
            return;
        m_DestroyLock = true;
        
        // Restores the configured mask that Load narrowed.
        collisionDetectLayer = m_CollisionDetectLayer;                              //  碰撞检测重置
        m_Owner = null;
        gameObject.tag = tagWhenLoaded;                                             //  导弹标签重置
        // Both callers run only from Update after activation, so every trail handler has already
        // been set.
        TrailEffectDetach();                                                        //  分离导弹拖尾效果

        if (m_FireSource != null)
            m_FireSource.Stop();
        if (m_LoopSource != null)
            m_LoopSource.Stop();
        Recycle();
    }
    private void TrailEffectDetach()                                                //  分离导弹拖尾效果
    {
        foreach (var each in trailEffectInfoArray)
        {
            // Each trail detaches and is left in the world to handle its own end: TailFlame
            // recycles once it has no parent, and TrailSmoke recycles after its particle lifetime.
            each.trailEffectComponentHandler.Detach();
            each.trailEffectComponentHandler = null;
        }
    }
    private void CheckAttackTarget()                                            //  检查目标是否已经销毁
    {
        // A target that is inactive in the hierarchy, for example returned to a pool, counts as
        // gone. Guidance then stops tracking, and the missile flies straight.
        if (m_AttackTarget != null && m_AttackTarget.activeInHierarchy != true)
        {
            m_AttackTarget = null;
        }
    }
    #endregion
}

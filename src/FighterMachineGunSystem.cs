/*
 * Fires pooled bullets and muzzle effects from a jittered point on openFirePoint at up to
 * openFireFPS shots a second, while tracking ammo, barrel heat and a looping fire sound, and it
 * drives the crosshair, heat bar and ammo HUD. FireGun is called from outside with the trigger
 * state. Update cools the barrel and redraws the HUD, and FixedUpdate estimates the fighter's
 * velocity so that new bullets inherit it. Reaching maxHeat sets an overheat flag that blocks
 * firing until the heat has drained all the way to 0.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 飞机机炮系统
/// </summary>
public partial class FighterMachineGunSystem : MonoBehaviour
{
    #region 面板参数


    /// <summary>
    /// 子弹容量
    /// </summary>
    public int bulletMaxNum = 1000;

    /// <summary>
    /// 机炮射击点随机偏移
    /// </summary>
    public float openFirePosRandomOffset = 0.1f;


    /// <summary>
    /// 射击点 预设
    /// </summary>
    public Transform openFirePoint;


    /// <summary>
    /// 子弹 预设
    /// </summary>
    public PoolItem bulletPrefab;


    /// <summary>
    /// 射击特效 预设
    /// </summary>
    public PoolItem openFireEffect;


    /// <summary>
    /// 射击声音
    /// </summary>
    public AudioClip openFireAudio;


    /// <summary>
    /// 射击帧率
    /// </summary>
    public int openFireFPS = 25;


    /// <summary>
    /// 热量最大值
    /// </summary>
    public float maxHeat = 10;


    /// <summary>
    /// 加热速率
    /// </summary>
    public float heatingSpeed = 3f;


    /// <summary>
    /// 冷却速度
    /// </summary>
    public float CDSpeed = 2f;


    /// <summary>
    /// 射击UI面板数据
    /// </summary>
    public MachineGunHUDInfo machineGunHUDInfo;


    #endregion


    #region 私有字段


    /// <summary>
    /// 子弹当前数量
    /// </summary>
    private int m_BulletCurrentNum;


    /// <summary>
    /// 子弹是否为无限子弹
    /// </summary>
    public bool bulletInfinite;


    /// <summary>
    /// 我的子弹对象池
    /// </summary>
    private Pool m_BulletPool;


    /// <summary>
    /// 射击特效的对象池
    /// </summary>
    private Pool m_OpenFireEffectPool;


    /// <summary>
    /// 射击计时器
    /// </summary>
    private float m_OpenFireTimer;


    /// <summary>
    /// 当前热量值
    /// </summary>
    private float m_CurrentHeat;


    /// <summary>
    /// 开火间隔时间（根据FPS计算出间隔时间）
    /// </summary>
    private float m_FireTimeInterval;


    /// <summary>
    /// 是否过热
    /// </summary>
    private bool m_IfOverHeat;


    /// <summary>
    /// 子弹速度继承
    /// </summary>
    private Vector3 m_FighterCurrentVelocity;


    /// <summary>
    /// 飞机上一帧位置
    /// </summary>
    private Vector3 m_FighterPreviousFramePos;


    /// <summary>
    /// 开火声音
    /// </summary>
    private AudioSource m_AudioSource;


    #endregion


    #region 运行函数


    /// <summary>
    /// The sound source is added at run time to the muzzle object and set to loop, with full 3D
    /// blend, no Doppler shift and a 500 to 2000 unit distance range. FireGun starts it on the
    /// first firing frame and stops it when firing ends.
    /// </summary>
    private void Awake()
    {
        // 添加开火声音
        if (openFireAudio != null)
        {
            // 创建声音并赋值参数
            m_AudioSource = openFirePoint.gameObject.AddComponent<AudioSource>();
            m_AudioSource.clip = openFireAudio;
            m_AudioSource.playOnAwake = false;
            m_AudioSource.loop = true;
            m_AudioSource.spatialBlend = 1.0f;
            m_AudioSource.dopplerLevel = 0f;
            m_AudioSource.minDistance = 500;
            m_AudioSource.maxDistance = 2000;
        }
    }

    private void Start()
    {
        // 初始化子弹对象池
        m_BulletPool = PoolManager.GetInstance().GetPool_AutoCreate(bulletPrefab);


        // 初始化射击特效的对象池
        m_OpenFireEffectPool = PoolManager.GetInstance().GetPool_AutoCreate(openFireEffect);



        // 如果子弹数量小于0
        if (bulletMaxNum <= 0)
        {
            // A zero or negative capacity becomes 0, and with finite ammo that leaves the gun
            // unable to fire at all.
            bulletMaxNum = 0;
        }

        // Infinite ammo keeps the count pinned at 1 so that FireGun's count check always passes,
        // and the HUD shows ∞ instead of a number.
        if (!bulletInfinite)
        {
            // 如果不是无限子弹，则初始化为最大子弹数量
            m_BulletCurrentNum = bulletMaxNum;
        }


        else
        {
            // 如果是无限子弹，则初始化为1
            m_BulletCurrentNum = 1;
        }

        // 计算开火频率，通过 帧率 计算 间隔时间。
        // The float 1f makes 1/25 give 0.04 s instead of integer zero. Only one bullet can leave
        // per FireGun call, so frame rate also caps the fire rate.
        m_FireTimeInterval = 1f / openFireFPS;


        // This seeds the previous position so that the first velocity sample measures real
        // movement rather than distance from the world origin.
        m_FighterPreviousFramePos = transform.position;
    }


    /// <summary>
    /// Velocity is sampled in the physics step, where Time.deltaTime reads as the fixed timestep,
    /// so moving 2 units in a 0.02 s step gives 100 units per second.
    /// </summary>
    private void FixedUpdate()
    {
        CalculateFighterCurrentVelocity();
    }


    /// <summary>
    /// Cooling runs every frame, even while firing. With heatingSpeed 3 and CDSpeed 2, steady fire
    /// on every frame nets 1 heat per second, so the gun overheats after about 10 s at maxHeat 10.
    /// </summary>
    private void Update()
    {
        //  更新当前热量
        UpdateCurrentHeatValue();

        // 更新热力图UI
        UpdateCurrentHeatUI(m_CurrentHeat / maxHeat * 0.75f,  m_IfOverHeat);

        // 更新当前子弹数量
        UpdateCurrentBulletNumUI(bulletInfinite);
    }


    #endregion



    #region 公共函数

    /// <summary>
    /// Expects one call per frame, since heat gain uses Time.deltaTime per call. Firing also needs
    /// no overheat, a Time.timeScale of exactly 1 and at least one bullet, so paused or slowed time
    /// blocks it.
    /// </summary>
    public void FireGun(bool fire)
    {
        // 若开火，则执行开火逻辑
        if (fire && !m_IfOverHeat && Time.timeScale == 1f && m_BulletCurrentNum > 0)
        {
            // 开火判定，按射击频率开火
            if (Time.time - m_OpenFireTimer >= m_FireTimeInterval)
            {
                // 更新 射击计时器
                m_OpenFireTimer = Time.time;


                // 开火点随机偏移
                float offsetX = UnityEngine.Random.Range(-openFirePosRandomOffset, openFirePosRandomOffset);
                // Jitter is up to ±openFirePosRandomOffset on the muzzle's local x and y only, and
                // TransformPoint converts it to world space, so it scales with the muzzle
                // transform.
                float offsetY = UnityEngine.Random.Range(-openFirePosRandomOffset, openFirePosRandomOffset);
                float offsetZ = 0f;

                // 开火点 右，上 发生轻微随机偏移
                Vector3 offset = new Vector3(offsetX, offsetY, offsetZ);

                // 开火点偏移后的位置
                Vector3 pos = openFirePoint.TransformPoint(offset);

                // 开火点的旋转
                Quaternion rotation = openFirePoint.rotation;

                // 实例化 射击特效
                GameObject openFire = m_OpenFireEffectPool.SpawnGameObjectPoolItem(pos, rotation);
                openFire.transform.SetParent(openFirePoint);


                // 实例化子弹
                GameObject bullet = m_BulletPool.SpawnGameObjectPoolItem(pos, rotation);


                // 调用子弹的开火函数
                bullet.GetComponent<Bullet>().OpenFire(gameObject, m_FighterCurrentVelocity);


                // 每发一个子弹,子弹数量 -1
                if (!bulletInfinite)
                {
                    // With finite ammo the last shot brings the count to 0, which fails the next
                    // call's check and so also stops the sound.
                    m_BulletCurrentNum -= 1;
                }

                else
                {
                    m_BulletCurrentNum = 1;
                }
            }


            // 第一次开火发射声音
            if (m_AudioSource != null)
            {
                if (!m_AudioSource.isPlaying)
                {
                    m_AudioSource.Play();
                }
            }


            // 当热量达到最大值时 过热
            m_CurrentHeat += heatingSpeed * Time.deltaTime;

            // Heat grows on every call that passes the checks, not only on calls that fire a shot,
            // so it tracks how long the trigger is held rather than how many rounds are fired.
            if(m_CurrentHeat >= maxHeat)
            {
                m_IfOverHeat = true;
            }
        }
        else
        {
            // This is reached on release and whenever a firing check fails, so overheating or
            // running dry silences the gun even with the trigger held.
            if (m_AudioSource != null)
            {
                if (m_AudioSource.isPlaying)
                {
                    m_AudioSource.Stop();
                }
            }
        }


        // 显示准星开火UI
        ShowCrossHairUI(fire);
    }



    /// <summary>
    /// 显示UI准星
    /// </summary>
    /// <param name="value"></param>
    private void ShowCrossHairUI(bool value)
    {
        if (value == true)
        {
            if (!machineGunHUDInfo.fireGunPanel.gameObject.activeInHierarchy)
            {
                machineGunHUDInfo.fireGunPanel.gameObject.SetActive(true);
            }


            return;
        }


        if (machineGunHUDInfo.fireGunPanel.gameObject.activeInHierarchy)
        {
            machineGunHUDInfo.fireGunPanel.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 显示当前子弹数量
    /// </summary>
    private void UpdateCurrentBulletNumUI(bool isInfinite)
    {
        if (isInfinite)
        {
            machineGunHUDInfo.bulletNumText.text = "∞";
            return;
        }

        machineGunHUDInfo.bulletNumText.text = m_BulletCurrentNum.ToString();
    }


    /// <summary>
    /// 冷却武器
    /// </summary>
    private void UpdateCurrentHeatValue()
    {
        // Once overheated, cooling goes on until the value drops below 0, and only then is the
        // flag cleared, so from maxHeat 10 at CDSpeed 2 the gun stays locked for about 5 s.
        if (m_IfOverHeat)
        {
            m_CurrentHeat -= CDSpeed * Time.deltaTime;


            if (m_CurrentHeat < 0)
            {
                m_CurrentHeat = 0;
                m_IfOverHeat = false;
            }

            return;
        }


        if (m_CurrentHeat > 0f)
        {
            m_CurrentHeat -= CDSpeed * Time.deltaTime;


            if (m_CurrentHeat < 0)
            {
                m_CurrentHeat = 0;
            }
        }
    }


    /// <summary>
    /// 更新热量UI
    /// </summary>
    /// <param name="value"></param>
    private void UpdateCurrentHeatUI(float value, bool isOverheat)
    {
        // The fill passed from Update is the heat share times 0.75, so a full barrel fills three
        // quarters of the image, and heat 5 of 10 gives 0.375.
        machineGunHUDInfo.heatImage.fillAmount = value;

        // Colours and the warning change only while the crosshair panel is visible, so after the
        // trigger is released they stay as last set.
        if(machineGunHUDInfo.fireGunPanel.gameObject.activeInHierarchy)
        {
            // 进入准星、热量条颜色转换状态
            if(isOverheat)
            {
                machineGunHUDInfo.crossHairImage.color = machineGunHUDInfo.crossHairImageOverheatColor;
                machineGunHUDInfo.heatImage.color = machineGunHUDInfo.HeatImageOverheatColor;




                // 实现警告字符闪烁
                if (Time.time - machineGunHUDInfo.OverheatFlashingTimer > 
                    machineGunHUDInfo.overheatFlashingInterval)
                {
                    // 更新计时器
                    machineGunHUDInfo.OverheatFlashingTimer = Time.time;

                    // 更新开关状态
                    machineGunHUDInfo.OverheatFlashingLock = !machineGunHUDInfo.OverheatFlashingLock;
                }

                // The lock flips each time more than overheatFlashingInterval has passed, so at
                // 0.25 the warning shows and hides in turns of about a quarter second, rounded up
                // to whole frames.
                if(!machineGunHUDInfo.OverheatFlashingLock)
                {
                    machineGunHUDInfo.overheatWarningText.gameObject.SetActive(false);
                }
                else
                {
                    machineGunHUDInfo.overheatWarningText.gameObject.SetActive(true);
                }
                
                return;
            }


            machineGunHUDInfo.crossHairImage.color = machineGunHUDInfo.crossHairImageNormalColor;
            machineGunHUDInfo.heatImage.color = machineGunHUDInfo.HeatImageNormalColor;
            machineGunHUDInfo.overheatWarningText.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 计算战斗机的当前速度
    /// </summary>
    private void CalculateFighterCurrentVelocity()
    {
        // 计算我方飞机的当前速度

        // 当前速度的计算公式： v = p / t
        // 注意 ： 用当前帧位置 减去 上一帧的位置，这样才能得到飞机的位移。
        // 如果 用当前帧的位置 减去 当前帧的位置，等于 0 。
        m_FighterCurrentVelocity = (transform.position - m_FighterPreviousFramePos) / Time.deltaTime;

        // 更新上一帧 位置 
        m_FighterPreviousFramePos = transform.position;
    }
    #endregion
}

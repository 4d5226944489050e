/*
 * Fires pooled bullets at a fixed rate from a rotating set of muzzle points while a caller keeps
 * passing true to FireGun. Firing is limited by an ammo count and by a heat gauge that forces a
 * cool-down once it reaches maxHeat. Start runs ResetSettings once and sets m_HasBeenInit, so
 * OnEnable repeats the reset only on later enables and a reused object gets fresh ammo, heat and
 * fire timer. FixedUpdate tracks the fighter's velocity and FireGun hands it to each bullet, while
 * Update cools the barrel every frame.
 */
using UnityEngine;

public class AIFighterMachineGunSystem : MonoBehaviour
{
    public int bulletMaxNum = 1000;
    public float openFirePosRandomOffset = 0.1f; //开火点随机偏移系数
    public int openFireFPS = 25;
    public float maxHeat = 10; //机枪最大热度
    public float heatingSpeed = 3; //机枪热度上升速度
    public float CDSpeed = 2; //机枪冷却速度

    public PoolItem bulletPrefab;
    private int m_BulletCurrentNum;
    //是否无限子弹
    public bool bulletInfinite;

    public Transform[] openFirePoints;
    private int m_OpenFirePointIndex;

    public PoolItem openFireEffect;

    public AudioClip openFireAudio;
    private float m_OpenFireTimer;
    private float m_CurrentHeat;

    //是否进入过载状态,当热度过高时强制冷却
    private bool m_IfOverHeat;

    //开火周期(间隔)
    private float m_FireTimeInterval;

    //机体当前速度
    private Vector3 m_FighterCurrentVelocity;

    //前一帧的机体位置
    private Vector3 m_FighterPreviousFramePos;

    private AudioSource m_AudioSource;

    private Pool m_BulletPool;
    private Pool m_OpenFireEffectPool;

    private bool m_HasBeenInit;

    private void OnEnable()
    {
        if (!m_HasBeenInit)
        {
            return;
        }

        ResetSettings();
    }

    private void Start()
    {
        ResetSettings();

        m_HasBeenInit = true;
    }

    //重置武器系统的各种参数
    void ResetSettings()
    {
        //为机枪设置音效组件
        if (openFireAudio != null && m_AudioSource == null)
        {
            // The m_AudioSource null check means the "OpenFire" child and its looping 3D source
            // are built on the first reset only, and later resets reuse it.
            Transform soundTransform = null;
            //优先找自己的AudioSources子对象
            Transform audioSourcesTransform = transform.Find("AudioSources");
            if (audioSourcesTransform != null)
            {
                soundTransform = audioSourcesTransform;
            }
            else
            {
                soundTransform = transform;
            }

            GameObject openFireGameObject = new GameObject("OpenFire");
            openFireGameObject.transform.SetParent(soundTransform);
            m_AudioSource = openFireGameObject.AddComponent<AudioSource>();
            m_AudioSource.clip = openFireAudio;
            m_AudioSource.playOnAwake = false;
            m_AudioSource.loop = true;
            m_AudioSource.pitch = 1f;
            m_AudioSource.spatialBlend = 1f;
            m_AudioSource.dopplerLevel = 0;
            m_AudioSource.minDistance = 500;
            m_AudioSource.maxDistance = 2000;
        }

        // Pools are looked up once and cached, so repeated resets reuse the same bullet and
        // muzzle-effect pools.
        if (m_BulletPool == null)
        {
            m_BulletPool = PoolManager.GetInstance().GetPool_AutoCreate(bulletPrefab);
        }

        if (m_OpenFireEffectPool == null)
        {
            m_OpenFireEffectPool = PoolManager.GetInstance().GetPool_AutoCreate(openFireEffect);
        }

        // A negative bulletMaxNum is raised to 0, which leaves a finite gun with no ammo.
        if (bulletMaxNum <= 0)
        {
            bulletMaxNum = 0;
        }

        if (!bulletInfinite)
        {
            m_BulletCurrentNum = bulletMaxNum;
        }
        else
        {
            // In infinite mode the count is held at 1 so the m_BulletCurrentNum > 0 test in
            // FireGun always passes.
            m_BulletCurrentNum = 1;
        }

        m_OpenFireTimer = 0;
        m_CurrentHeat = 0;
        m_IfOverHeat = false;
        m_OpenFirePointIndex = 0;
        //计算开火周期
        // openFireFPS 25 gives a 0.04 s interval. A value of 0 gives an infinite interval, so the
        // gun never fires.
        m_FireTimeInterval = 1f / openFireFPS;

        //初始化机体速度相关的变量
        m_FighterPreviousFramePos = transform.position;
        // Matching the previous position to the current one makes the first FixedUpdate after a
        // reset read zero velocity unless the fighter moved in between.
        m_FighterCurrentVelocity = Vector3.zero;
    }

    private void FixedUpdate()
    {
        CalculateFighterCurrentVelocity();
    }

    private void Update()
    {
        //每帧更新当前机枪冷却情况
        UpdateCurrentHeatValue();
    }

    //开火
    public void FireGun(bool fire)
    {
        if (openFirePoints.Length == 0)
        {
            return;
        }

        //判断开火条件：未进入过载冷却状态&指令为开火
        if (fire && !m_IfOverHeat)
        {
            //满足开火周期&当前合法子弹数量>0
            if (Time.time - m_OpenFireTimer >= m_FireTimeInterval && m_BulletCurrentNum > 0)
            {
                m_OpenFireTimer = Time.time;

                //轮流在多个可选开火点开火
                var currentOpenFirePoint = openFirePoints[m_OpenFirePointIndex];

                //根据配置,引入随机偏移,模拟散布
                float randomX = Random.Range(-openFirePosRandomOffset, openFirePosRandomOffset);
                float randomY = Random.Range(-openFirePosRandomOffset, openFirePosRandomOffset);
                // Z stays 0, so the scatter lies in the muzzle's local X-Y plane, across the
                // firing direction; with the default 0.1 each coordinate falls in [-0.1, 0.1]
                // before TransformPoint applies the muzzle's scale.
                float randomZ = 0f;
                var randomOffset = new Vector3(randomX, randomY, randomZ);

                //基于机枪口坐标系计算最后生成的坐标
                var generatePos = currentOpenFirePoint.TransformPoint(randomOffset);

                // Bullet and effect take the muzzle's rotation, so the scatter shifts the start
                // point but not the heading.
                var targetRotation = currentOpenFirePoint.rotation;

                //产生开火效果
                var openFireEffect = m_OpenFireEffectPool.SpawnGameObjectPoolItem(generatePos, targetRotation);
                //让火焰开火效果跟随开火点
                openFireEffect.transform.SetParent(currentOpenFirePoint);

                //产生子弹
                var bulletGameObject = m_BulletPool.SpawnGameObjectPoolItem(generatePos, targetRotation);
                //子弹射击
                Bullet bullet = bulletGameObject.GetComponent<Bullet>();
                // This fighter is passed as the shooter, together with the velocity measured in
                // FixedUpdate.
                bullet.OpenFire(gameObject, m_FighterCurrentVelocity);

                if (!bulletInfinite)
                {
                    m_BulletCurrentNum--;
                }
                else
                {
                    m_BulletCurrentNum = 1;
                }

                // The looping sound starts on the first shot and keeps playing across later calls
                // until FireGun(false), or a call while overheated, stops it.
                if (m_AudioSource != null && !m_AudioSource.isPlaying)
                {
                    m_AudioSource.Play();
                }

                //更新下一个开火点的位置
                m_OpenFirePointIndex += 1;
                // With two muzzle points the index runs 0, 1, 0, 1.
                m_OpenFirePointIndex %= openFirePoints.Length;
            }

            //开一枪累加热度
            m_CurrentHeat += heatingSpeed * Time.deltaTime;
            //刚才的射击已经打爆机枪使其过载
            if (m_CurrentHeat >= maxHeat)
            {
                // Heat rises by heatingSpeed per second of fire requests, not per bullet, while
                // Update subtracts CDSpeed; with the defaults 3 and 2 and one call per frame the
                // net gain is 1 per second, so overheat comes after about 10 s of held fire.
                m_IfOverHeat = true;
                return;
            }
        }
        else //不开火需要停止音效
        {
            // This branch also runs while overheated, so the sound stops during the forced
            // cool-down.
            if (m_AudioSource != null && m_AudioSource.isPlaying)
            {
                m_AudioSource.Stop();
            }
        }
    }

    void UpdateCurrentHeatValue()
    {
        //如果机枪已经进入过载状态,那么强制冷却
        if (m_IfOverHeat)
        {
            // From 10 at CDSpeed 2 this takes about 5 s, and m_IfOverHeat clears only when the
            // gauge drops below zero, not when it falls under maxHeat.
            m_CurrentHeat -= CDSpeed * Time.deltaTime;
            if (m_CurrentHeat < 0)
            {
                m_CurrentHeat = 0;
                m_IfOverHeat = false;
            }
        }
        //未过载时,枪管也持续冷却
        else if (m_CurrentHeat > 0)
        {
            m_CurrentHeat -= CDSpeed * Time.deltaTime;
            //保护机制:下界0度
            if (m_CurrentHeat < 0)
            {
                m_CurrentHeat = 0;
            }
        }
    }

    //计算战机当前速度
    void CalculateFighterCurrentVelocity()
    {
        // Inside FixedUpdate Time.deltaTime is the fixed step, so moving 2 units in a 0.02 s step
        // gives 100 units per second.
        m_FighterCurrentVelocity = (transform.position - m_FighterPreviousFramePos) / Time.deltaTime;
        m_FighterPreviousFramePos = transform.position;
    }
}

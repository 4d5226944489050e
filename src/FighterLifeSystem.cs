/*
 * Tracks a fighter's life against lifeMax, lowering it through ReduceLife and collisions and
 * raising it through AddLife or timed recovery. While active, Update sets the camera's blood
 * overlay from lost life, shows or hides each damage effect against its trigger value, invokes
 * deathEvent when life reaches zero, and in Recover mode heals after recoverInterval seconds
 * without a hit. ReduceLife restarts that wait, so healing begins only once damage stops.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Fighter Life System
/// 飞机生命系统
/// </summary>
public partial class FighterLifeSystem : MonoBehaviour, LifeSystem
{
    #region 面板参数

    /// <summary>
    /// 生命量模式
    /// </summary>
    public LifeMode lifeMode;


    /// <summary>
    /// 最高生命量
    /// </summary>
    public int lifeMax = 100;


    /// <summary>
    /// 回血量
    /// </summary>
    public int recoverDelta = 50;


    /// <summary>
    /// 回血间隔
    /// </summary>
    public float recoverInterval = 10.0f;


    /// <summary>
    /// 碰撞掉血百分比
    /// </summary>
    [Range(0, 100)]
    public int collideLossPercent = 70;


    /// <summary>
    /// 碰撞掉血Layer掩码
    /// </summary>
    public LayerMask collideLossLayerMask = -1;


    /// <summary>
    /// 伤害特效信息列表
    /// </summary>
    public DamageEffectInfo[] damageEffectInfos;


    /// <summary>
    /// 单位死亡特效
    /// </summary>
    public PoolItem unitDieEffect;


    /// <summary>
    /// 死亡UnityEvent
    /// </summary>
    public UnityEvent deathEvent;


    #endregion


    #region 私有字段


    /// <summary>
    /// 激活状态
    /// </summary>
    private bool m_IsActive = true;


    /// <summary>
    /// 当前生命
    /// </summary>
    private int m_LifeCurrent;
    public int LifeCurrent
    {
        get { return m_LifeCurrent; }
        set { m_LifeCurrent = value; }
    }


    /// <summary>
    /// 恢复计时器 --- 开启恢复计时器的原因：当生命值小于最高生命值时
    /// </summary>
    public float RecoverTimer
    {
        get;
        set;
    }


    /// <summary>
    /// 当前死亡事件锁
    /// </summary>
    private bool m_DeathEventLock;


    /// <summary>
    /// 单位死亡特效对象池
    /// </summary>
    private Pool m_UnitDieEffectPool;


    /// <summary>
    /// 血液屏幕特效
    /// </summary>
    private BloodScreenEffect m_BloodScreenEffect;


    #endregion


    #region 运行函数


    private void Start()
    {
        LifeCurrent = lifeMax;


        // Every damage effect starts hidden; Update then shows each one only while life is at or
        // below its triggerLife.
        for (int i = 0; i < damageEffectInfos.Length; i++)
        {
            damageEffectInfos[i].effect.SetActive(false);
        }


        m_UnitDieEffectPool = PoolManager.GetInstance().GetPool_AutoCreate(unitDieEffect);


        // This is null when the main camera has no BloodScreenEffect, and ShowBloodScreenEffect
        // checks for that.
        m_BloodScreenEffect = Camera.main.GetComponent<BloodScreenEffect>();
    }

    private void Update()
    {
        if (!m_IsActive)
        {
            return;
        }


        // 显示屏幕血液效果
        ShowBloodScreenEffect();


        // 当前生命值等于或低于触发生命值 -- 触发我方飞机打击动画
        for (int i = 0; i < damageEffectInfos.Length; i++)
        {
            // Each effect is set on every frame, so healing above triggerLife hides it again: with
            // triggerLife 30, life 25 shows it and life 60 hides it.
            if (m_LifeCurrent <= damageEffectInfos[i].triggerLife)
            {
                damageEffectInfos[i].effect.SetActive(true);
            }

            else
            {
                damageEffectInfos[i].effect.SetActive(false);
            }
        }


        // 执行死亡UnityEvent
        if (m_LifeCurrent <= 0 && !m_DeathEventLock)
        {
            // Nothing in this class clears m_DeathEventLock, so deathEvent fires at most once, on
            // the first active frame with life at or below 0.
            deathEvent.Invoke();

            // 打开死亡事件锁 ,确保只调用一次
            m_DeathEventLock = true;
        }


        switch (lifeMode)
        {
            // 普通模式下不进行回血操作
            case LifeMode.Normal:
                break;


            // 恢复模式下进行回血操作
            case LifeMode.Recover:
                // Healing needs the fighter alive, below max, and strictly more than
                // recoverInterval seconds since the last hit or heal: with a hit at 5 s and an
                // interval of 10, the first heal of recoverDelta comes after 15 s, then one every
                // 10 s until AddLife caps life at lifeMax.
                if (0 < m_LifeCurrent && m_LifeCurrent < lifeMax &&
                    Time.time - RecoverTimer > recoverInterval)
                {
                    RecoverTimer = Time.time;
                    
                    AddLife(recoverDelta);
                }
                break;
            default:
                break;
        }
    }
    #endregion



    #region 公共函数

    /// <summary>
    /// 显示血液屏幕效果
    /// </summary>
    private void ShowBloodScreenEffect()
    {
        // Lost life as a share of lifeMax, halved, so bloodAmount runs from 0 at full life to 0.5
        // at zero life; with lifeMax 100 and life 40 it is 0.3.
        float lifePercentChange = (lifeMax - m_LifeCurrent) / ((float)lifeMax) * 0.5f;

        if (m_BloodScreenEffect != null)
        {
            m_BloodScreenEffect.bloodAmount = lifePercentChange;
        }
    }

    /// <summary>
    /// 碰撞减少生命函数
    /// </summary>
    /// <param name="collisionInfo"></param>
    private void OnCollisionEnter(Collision collisionInfo)
    {
        if (!m_IsActive)
        {
            return;
        }


        if (collideLossLayerMask.Contains(collisionInfo.gameObject.layer))
        {
            // This removes a share of lifeMax, not of current life: lifeMax 100 at 70 percent
            // removes about 70, and the int cast drops any fraction. The default mask of -1 sets
            // every bit, so collisions on any layer hurt.
            int collideReduceLife = (int)(lifeMax * (collideLossPercent * 0.01f));
            ReduceLife(collideReduceLife);
        }
    }

    /// <summary>
    /// 增加生命 Action
    /// </summary>
    /// <param name="life"></param>
    public void AddLife(int life)
    {
        if (!m_IsActive)
        {
            return;
        }

        m_LifeCurrent += life;

        if (m_LifeCurrent > lifeMax)
        {
            m_LifeCurrent = lifeMax;
        }
    }


    /// <summary>
    /// 减少生命 Action
    /// </summary>
    /// <param name="life"></param>
    public void ReduceLife(int life)
    {
        if (!m_IsActive)
        {
            return;
        }

        m_LifeCurrent -= life;

        if (m_LifeCurrent <= 0)
        {
            m_LifeCurrent = 0;
        }


        // In Recover mode every hit restarts the recovery wait, so steady damage keeps the fighter
        // from healing.
        if (lifeMode == LifeMode.Recover && m_LifeCurrent < lifeMax)
        {
            // 重置回血计时器
            RecoverTimer = Time.time;
        }
    }


    /// <summary>
    /// 单位死亡特效
    /// </summary>
    public void PlayUnitDieEffect()
    {
        // This relies on the pool made in Start and ignores the active flag.
        m_UnitDieEffectPool.SpawnGameObjectPoolItem(transform.position, transform.rotation);
    }


    /// <summary>
    /// 设置激活状态
    /// </summary>
    /// <param name="active"></param>
    public void SetActive(bool active)
    {
        // Inactive fighters skip Update, collisions, AddLife and ReduceLife, so their life stays
        // as it is.
        m_IsActive = active;
    }
    #endregion
}

/*
 * Tracks a fighter's life, clamped between 0 and lifeMax, and shows damage effects as life falls
 * past their thresholds. It also spawns a pooled death effect when asked. Start and later
 * re-enables refill life and hide the effects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AIFighterLifeSystem : MonoBehaviour, LifeSystem
{
    public int lifeMax = 100;
    private int m_LifeCurrent;
    [Range(0, 100)]
    public int collideLossPercent = 70;
    public LayerMask collideLossLayerMask = -1;

    public int LifeCurrent
    {
        get { return m_LifeCurrent; }
        set { m_LifeCurrent = value; }
    }



    /// <summary>
    /// Each effect turns on once, when life first drops to or below its triggerLife. It stays on,
    /// even after healing, until the next reset rearms it.
    /// </summary>
    public DamageEffectInfo[] damageEffectInfos;
    [Serializable]
    public class DamageEffectInfo
    {
        public int triggerLife;
        public GameObject effect;
        public bool triggerLock { get; set; }
    }



    //爆炸粒子效果
    public PoolItem unitDieEffect;
    private Pool m_UnitDieEffectPool;

    public UnityEvent deathEvent;

    private bool m_HasBeenInit = false;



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
        m_LifeCurrent = lifeMax;

        for (int i = 0; i < damageEffectInfos.Length; i++)
        {
            damageEffectInfos[i].triggerLock = false;
            damageEffectInfos[i].effect.SetActive(false);
        }

        // The die-effect pool is fetched only once and kept across re-enables. PlayUnitDieEffect
        // uses it, so it relies on Start having run.
        if (m_UnitDieEffectPool == null)
            m_UnitDieEffectPool = PoolManager.GetInstance().GetPool_AutoCreate(unitDieEffect);
    }


    void Update()
    {
        for (int i = 0; i < damageEffectInfos.Length; i++)
        {
            if (!damageEffectInfos[i].triggerLock && m_LifeCurrent <= damageEffectInfos[i].triggerLife)
            {
                damageEffectInfos[i].triggerLock = true;
                damageEffectInfos[i].effect.SetActive(true);
            }
        }
    }

    //Collider.isTrigger == false
    void OnCollisionEnter(Collision collisionInfo)
    {
        if (collideLossLayerMask.Contains(collisionInfo.gameObject.layer))
        {
            // Uses integer math. With the defaults, 100 × 70 / 100 removes 70 life per qualifying
            // collision; with lifeMax 150 and 33 percent, 4950 / 100 truncates to 49.
            int reduceLife = lifeMax * collideLossPercent / 100;
            ReduceLife(reduceLife);
        }
    }


    public void AddLife(int life)
    {
        m_LifeCurrent += life;

        if (m_LifeCurrent > lifeMax)
            m_LifeCurrent = lifeMax;
    }

    /// <summary>
    /// Life is clamped at 0, so damage beyond the remaining life is discarded.
    /// </summary>
    public void ReduceLife(int life)
    {
        m_LifeCurrent -= life;

        if (m_LifeCurrent <= 0)
            m_LifeCurrent = 0;
    }

    public void PlayUnitDieEffect()
    {
        m_UnitDieEffectPool.SpawnGameObjectPoolItem(transform.position, transform.rotation);
    }
}

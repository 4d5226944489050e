/*
 * A pooled missile tail flame that starts invisible and at zero length on each enable. Each frame
 * it eases its particle start lifetime toward the prefab's value and its material tint alpha
 * toward 1. Attach parents it to a mount point. Once it has no parent, which is after Detach or
 * when spawned without one, it recycles itself on the next Update.
 */
using UnityEngine;

public class TailFlame : PoolItem , ITrailEffect
{
    public  float                       startFlameSpeed = 1.0f;
    private ParticleSystem              m_TailFlameParticleSystem;                              //  尾焰特效粒子系统
    private ParticleSystem.MainModule   m_TailFlame_PS_MainModle;                               //  尾焰特效主模块
    private Material                    m_TailFlameRenderMaterial;                              //  尾焰特效渲染材质
    private Color                       m_TailFlameMaterialColor;                               //  尾焰特效渲染材质颜色
    private float                       m_TailFlameOriginalLifeTime;                            //  尾焰特效总存活时间
    private float                       m_TailMaterialCurrentAlphaValue;                        //  尾焰材质当前透明度数值
    private float                       m_TailFlameCurrentLifeTime;                             //  尾焰当前存活时间

    private void Awake()
    {
        #region  粒子系统相关初始化
        m_TailFlameParticleSystem = GetComponentInChildren<ParticleSystem>();                   //  获取粒子系统
        m_TailFlame_PS_MainModle = m_TailFlameParticleSystem.main;                              //  获取粒子系统主模块
        // Reading material gives this renderer its own material instance, so changing the tint
        // does not affect other flames sharing the same material.
        m_TailFlameRenderMaterial = m_TailFlameParticleSystem.GetComponent<ParticleSystemRenderer>().material;  //  获取粒子系统渲染材质
        m_TailFlameMaterialColor = m_TailFlameRenderMaterial.GetColor("_TintColor");            //  获得粒子系统渲染材质的颜色
        // Reads the constant mode of the start lifetime. This value is the length that each enable
        // grows the flame back toward.
        m_TailFlameOriginalLifeTime = m_TailFlame_PS_MainModle.startLifetime.constant;          //  记录粒子系统初始化最大时间
        #endregion
    }

    private void OnEnable()
    {
        #region  粒子系统参数默认化
        m_TailFlameCurrentLifeTime = 0;                                                                                 //  当前粒子的存活时间设置为0
        m_TailMaterialCurrentAlphaValue = 0;                                                                            //  当前粒子的透明度设置为0
        // Resets to a zero-length, fully transparent flame, so each reuse grows from nothing
        // again.
        m_TailFlame_PS_MainModle.startLifetime = m_TailFlameCurrentLifeTime;                                            //  初始化生成时粒子存活时间
        m_TailFlameRenderMaterial.SetColor("_TintColor", new Color(m_TailFlameMaterialColor.r, m_TailFlameMaterialColor.g, m_TailFlameMaterialColor.b, m_TailMaterialCurrentAlphaValue));  //  初始化粒子材质的透明度
        #endregion
    }

    /// <summary>
    /// 尾焰特效的相关检测：检测过程中长度的改变以及特效的乘火 
    /// </summary>
    private void Update()
    {
        TailFlameEffectUpdate();
        // The parent check comes after the visual update. A detached flame is recycled in the
        // first Update after Detach.
        if (transform.parent == null)
        {
            Recycle();
        }
    }

    /// <summary>
    /// 尾焰特效的相关检测处理
    /// </summary>
    private void TailFlameEffectUpdate()
    {
        #region  特效粒子的存活时间和特效长度保持一致，原本的长度逐渐会增加，这里通过Lerp方法逐渐调整特效的长度呈线性变化
        // Each frame closes a fixed share of the gap, giving an eased approach. For example, with
        // startFlameSpeed 1 and a 0.02 s frame, t is 0.2, so the lifetime goes 0, 0.2L, 0.36L and
        // so on.
        m_TailFlameCurrentLifeTime = Mathf.Lerp(m_TailFlameCurrentLifeTime, m_TailFlameOriginalLifeTime, Time.deltaTime * startFlameSpeed * 10f);            //  通过插值的方式让粒子特效的每一帧的粒子长度增加初期变化线性增加，针对最长的时间
        // Uses a factor ten times smaller than the length, so the fade-in is slower: with the same
        // numbers, alpha closes about 2% of the gap per frame.
        m_TailMaterialCurrentAlphaValue = Mathf.Lerp(m_TailMaterialCurrentAlphaValue, 1f, Time.deltaTime * startFlameSpeed);                              //  通价插值的方式让粒子初期消散颜色从无到有显示，增加渲染效果逼真感
        m_TailFlame_PS_MainModle.startLifetime = m_TailFlameCurrentLifeTime;                                                                              //  达成粒子的存活时间，每帧刷新【当前帧】的生成时间
        m_TailFlameRenderMaterial.SetColor("_TintColor", new Color(m_TailFlameMaterialColor.r, m_TailFlameMaterialColor.g, m_TailFlameMaterialColor.b, m_TailMaterialCurrentAlphaValue));//  设置初期粒子的透明度
        #endregion
    }

    #region  自定义方法
    /// <summary>
    /// 尾焰特效启动：粒子系统拖尾效果绑定飞机
    /// </summary>
    /// <param name="parent">飞机挂载点父节点</param>
    public void Attach(Transform parent)        //  尾焰特效启动：粒子系统拖尾效果绑定飞机
    {
        // While parented, the flame follows the mount point and keeps running.
        transform.SetParent(parent);
    }
    /// <summary>
    /// 尾焰特效关闭：关闭飞机挂载关系，解绑粒子效果和飞机之间的关系
    /// </summary>
    public void Detach()
    {
        transform.SetParent(null);
    }

    #endregion
}

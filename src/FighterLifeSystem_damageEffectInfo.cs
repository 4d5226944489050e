using System;

using UnityEngine;

public partial class FighterLifeSystem : MonoBehaviour
{
    /// <summary>
    /// 伤害特效信息
    /// </summary>
    [Serializable]
    public class DamageEffectInfo
    {
        /// <summary>
        /// 触发生命
        /// </summary>
        public int triggerLife;


        /// <summary>
        /// 特效
        /// </summary>
        public GameObject effect;
    }
}

using System;

using UnityEngine;
using UnityEngine.UI;

public partial class FighterMachineGunSystem : MonoBehaviour
{
    /// <summary>
    /// Every UI reference here must be assigned. FighterMachineGunSystem uses them each frame
    /// without null checks.
    /// </summary>
    [Serializable]
    public class MachineGunHUDInfo
    {
        /// <summary>
        /// 射击系统面板
        /// </summary>
        public RectTransform fireGunPanel;


        /// <summary>
        /// 准星图片
        /// </summary>
        public Image crossHairImage;

        /// <summary>
        /// 准星图片正常颜色
        /// </summary>
        public Color crossHairImageNormalColor;

        /// <summary>
        /// 准星图片过热颜色
        /// </summary>
        public Color crossHairImageOverheatColor;




        /// <summary>
        /// 射击热力图
        /// </summary>
        public Image heatImage;

        /// <summary>
        /// 射击热力图正常颜色
        /// </summary>
        public Color HeatImageNormalColor;

        /// <summary>
        /// 射击热力图过热颜色
        /// </summary>
        public Color HeatImageOverheatColor;

        /// <summary>
        /// 过热警告文字
        /// </summary>
        public Text overheatWarningText;

        /// <summary>
        /// 过热警告文字闪烁间隔
        /// </summary>
        public float overheatFlashingInterval = 0.25f;

        /// <summary>
        /// 过热警告文字闪烁锁
        /// </summary>
        public bool OverheatFlashingLock
        {
            // As auto-properties, the flashing lock and timer are not serialized by Unity. They
            // start at false and 0 each run.
            get;
            set;
        }

        /// <summary>
        /// 武器过热警告文字闪烁计时器
        /// </summary>
        public float OverheatFlashingTimer
        {
            // Holds the Time.time of the last blink toggle.
            get;
            set;
        }


        /// <summary>
        /// 当前温度状态
        /// </summary>
        public bool IsOverheat
        {
            get;
            set;
        }


        /// <summary>
        /// 当前子弹数量
        /// </summary>
        public Text bulletNumText;
    }
}

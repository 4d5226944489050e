public partial class FighterLifeSystem
{
    /// <summary>
    /// 生命量模式
    /// </summary>
    public enum LifeMode
    {
        /// <summary>
        /// 普通
        /// </summary>
        Normal,


        /// <summary>
        /// 恢复
        /// </summary>
        Recover,
    }
}

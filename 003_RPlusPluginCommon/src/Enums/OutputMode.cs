namespace RPlusPluginCommon.Enums
{
    /// <summary>
    /// 输出模式
    /// </summary>
    public enum OutputMode
    {
        /// <summary>
        /// 仅电脑屏幕
        /// </summary>
        PCScreenOnly,
        /// <summary>
        /// 复制
        /// </summary>
        Duplicate,
        /// <summary>
        /// 扩展
        /// </summary>
        Extend,
        /// <summary>
        /// 第二个屏幕
        /// </summary>
        SecondScreenOnly,

        // 同上的其他名称（配置中使用）
        PCOnly = PCScreenOnly,
        SecondonlyOnly = SecondScreenOnly
    }
}

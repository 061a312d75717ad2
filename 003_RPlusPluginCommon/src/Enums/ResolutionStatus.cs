using System;

namespace RPlusPluginCommon.Enums
{
    /// <summary>
    /// 分辨率状态，二进制置位的掩码，1为分辨率+，2为演示模式
    /// </summary>
    [Flags]
    public enum ResolutionStatus
    {
        /// <summary>
        /// 没有任何功能启用
        /// </summary>
        NothingEnabled = 0,
        /// <summary>
        /// 仅启用分辨率+功能
        /// </summary>
        ResolutionPlusEnabled = 1,
        /// <summary>
        /// 仅启用演示模式
        /// </summary>
        DemoModeEnabled = 2,
        /// <summary>
        /// 同时启用分辨率+与演示模式
        /// </summary>
        BothEnabled = DemoModeEnabled | ResolutionPlusEnabled,

        // 同一状态的其他名称（插件的视图模型与配置中使用）
        UNKNOWN = NothingEnabled,
        RESOLUTION_ON = ResolutionPlusEnabled,
        DEMO_ON = DemoModeEnabled,
        None = NothingEnabled,
        RPlusOnly = ResolutionPlusEnabled,
        RPlusDemo = BothEnabled,
        /// <summary>
        /// 仅演示模式（没有分辨率+时不成立）
        /// </summary>
        Other = DemoModeEnabled
    }
}

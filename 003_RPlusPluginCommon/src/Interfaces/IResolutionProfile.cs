using System;
using Microsoft.Win32;
using RPlusPluginCommon.Enums;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 分辨率的状态配置
    /// </summary>
    public interface IResolutionProfile
    {
        /// <summary>
        /// 获取当配置到<paramref name="status"/>时的注册表情况
        /// </summary>
        /// <param name="status">分辨率状态</param>
        /// <returns>当配置到给定<paramref name="status"/>时的注册表情况</returns>
        IRegistryValue ConvertMode(ResolutionStatus status);
        /// <summary>
        /// 查询演示模式标记是否启用
        /// </summary>
        /// <returns></returns>
        Boolean QueryDemoEnable();
        /// <summary>
        /// 查询分辨率+标记是否启用
        /// </summary>
        /// <returns></returns>
        Boolean QueryResolutionEnable();
        /// <summary>
        /// 当内容发生改变时
        /// </summary>
        event Action ProfileChanged;
    }
}

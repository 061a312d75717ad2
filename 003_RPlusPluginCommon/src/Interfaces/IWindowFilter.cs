using System;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 窗体筛选器
    /// </summary>
    public interface IWindowFilter
    {
        /// <summary>
        /// 测试窗体是否满足要求
        /// </summary>
        /// <param name="hwnd">待测试的窗体</param>
        /// <returns>若满足，则为True</returns>
        Boolean IsWindowUsingNortaFen(IntPtr hwnd);
    }
}

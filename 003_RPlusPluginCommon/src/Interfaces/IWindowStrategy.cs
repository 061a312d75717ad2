using System;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 从传来的窗体句柄中取得一个窗体句柄的强类型调用接口
    /// </summary>
    public interface IWindowStrategy
    {
        /// <summary>
        /// 在窗体迭代开始前的准备函数
        /// </summary>
        void BeginEnumeration(Guid enumerationId);
        /// <summary>
        /// 考虑窗体<paramref name="hwnd"/>的一次迭代开始前的准备函数
        /// </summary>
        /// <param name="hwnd">待考虑的窗体</param>
        /// <param name="enumerationId">迭代过程标志</param>
        void ConsiderWindow(IntPtr hwnd, Guid enumerationId);
        /// <summary>
        /// 在迭代结束后的清理函数
        /// </summary>
        /// <param name="enumerationId">迭代过程标志</param>
        void EndEnumeration(Guid enumerationId);
        /// <summary>
        /// 是否可以结束这次迭代
        /// </summary>
        /// <param name="enumerationId">迭代过程标志</param>
        /// <returns>若可以则为True</returns>
        Boolean CanFinish(Guid enumerationId);
        /// <summary>
        /// 获取结果窗体
        /// </summary>
        /// <param name="enumerationId">迭代过程标志</param>
        IntPtr GetResultWindow(Guid enumerationId);
    }
}

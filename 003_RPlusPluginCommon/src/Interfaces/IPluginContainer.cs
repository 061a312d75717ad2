using System.Windows;
using RPlusPluginCommon.Structs;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 插件的容器，由主程序继承此类。
    /// 插件可以访问容器的属性，来影响整个程序。
    /// </summary>
    public interface IPluginContainer
    {
        /// <summary>
        /// 导航到指定视图、指定设置的页面
        /// </summary>
        /// <param name="element">目标视图</param>
        /// <param name="setting">页面设置</param>
        /// <param name="model">视图模型</param>
        void NavigateTo(UIElement element, PageSetting setting, IViewModel model);
        /// <summary>
        /// 取得当前页面显示的视图。用户输出视图渲染器导航跳转。
        /// 在渲染后访问.
        /// </summary>
        /// <returns>当前显示的视图</returns>
        UIElement GetCurrentUI();
        /// <summary>
        /// 获取当前页面的设置
        /// </summary>
        /// <returns>当前页面的设置</returns>
        PageSetting GetCurrentSetting();
        /// <summary>
        /// 获取当前的视图模型
        /// </summary>
        /// <returns></returns>
        IViewModel GetCurrentModel();
    }
}

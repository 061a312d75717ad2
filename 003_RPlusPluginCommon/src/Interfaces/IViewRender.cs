using System.Windows;
using RPlusPluginCommon.Structs;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 视图渲染器
    /// </summary>
    public interface IViewRender
    {
        /// <summary>
        /// 使用渲染器输出给定视图
        /// </summary>
        /// <param name="element">待输出的视图</param>
        /// <param name="setting">设置</param>
        /// <param name="model">视图模型</param>
        /// <param name="container">插件容器</param>
        void Render(UIElement element, PageSetting setting, IViewModel model, IPluginContainer container);
    }
}

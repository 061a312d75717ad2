/*
 * Shows a view by passing the element, its page setting and its view model to the plugin
 * container's navigation, so the host decides how it is displayed.
 */
using System.Windows;
using RPlusPluginCommon.Interfaces;
using RPlusPluginCommon.Structs;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 通过导航输出视图
    /// </summary>
    public class NavigateRender : IViewRender
    {
        #region IViewRender 成员

        public void Render(UIElement element, PageSetting setting, IViewModel model, IPluginContainer container)
        {
            container.NavigateTo(element, setting, model);
        }

        #endregion
    }
}

/*
 * Renders a page in place by handing its element, setting and model straight to the container's
 * NavigateTo.
 */
using System.Windows;
using RPlusPluginCommon.Interfaces;
using RPlusPluginCommon.Structs;
using RPlusPluginCommon;

namespace RPlusPlugin.RPlusUI
{
    public class NavigateRender : IViewRender
    {
        public void Render(UIElement element, PageSetting setting, IViewModel model, IPluginContainer container)
        {
            container.NavigateTo(element, setting, model);
        }
    }
}

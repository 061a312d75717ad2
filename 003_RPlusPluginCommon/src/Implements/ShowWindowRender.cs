/*
 * Shows a view as a modal window. The setting, model and container are not used.
 */
using System.Windows;
using RPlusPluginCommon.Interfaces;
using RPlusPluginCommon.Structs;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 通过显示窗体输出视图
    /// </summary>
    public class ShowWindowRender : IViewRender
    {
        #region IViewRender 成员

        public void Render(UIElement element, PageSetting setting, IViewModel model, IPluginContainer container)
        {
            // Elements that are not Window objects are skipped without notice. ShowDialog blocks
            // until the window is closed.
            Window window = element as Window;
            if (window != null)
            {
                window.ShowDialog();
            }
        }

        #endregion
    }
}

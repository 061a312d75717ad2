/*
 * Describes one page: its UI, view model and renderer, plus four flags copied into a new
 * PageSetting each time it is rendered.
 */
using System.Windows;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    public class UIPage
    {
        public FrameworkElement UI { get; set; }

        public IViewModel Model { get; set; }

        public bool CanCancel { get; set; }

        public bool CanCommit { get; set; }

        public bool CanDefault { get; set; }

        public bool CanHelp { get; set; }

        public IViewRender Render { get; set; }
    }
}

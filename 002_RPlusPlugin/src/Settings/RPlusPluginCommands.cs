/*
 * Exposes one static routed UI command, AppUpdate, created once with no text or input gestures.
 */
using System.Windows.Input;

namespace RPlusPlugin.Settings
{
    public class RPlusPluginCommands
    {
        private static readonly RoutedUICommand _AppUpdate = new RoutedUICommand();
        public static RoutedUICommand AppUpdate
        {
            get { return _AppUpdate; }
        }
    }
}

/*
 * Pairs a match value node with the node a Select runs when its condition equals that value; XAML
 * content fills Node.
 */
using System.Windows.Markup;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    [ContentProperty("Node")]
    public class Case
    {
        public IObjectNode Value
        {
            get;
            set;
        }

        public IObjectNode Node
        {
            get;
            set;
        }
    }
}

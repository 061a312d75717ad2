/*
 * A text node that writes its child nodes in order, handing each the same writer and parameters,
 * so nodes can be grouped and nested.
 */
using RPlusPluginCommon.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Markup;

namespace RPlusPlugin.Settings
{
    /// <summary>
    /// ContentProperty lets XAML child elements go straight into Nodes without naming the property.
    /// </summary>
    [ContentProperty("Nodes")]
    public class CollectionTextNode : ITextNode
    {
        public CollectionTextNode()
        {
            Nodes = new Collection<ITextNode>();
        }

        #region ITextNode Members

        public Collection<ITextNode> Nodes
        {
            get;
            set;
        }


        public void WriteText(TextWriter writer, IDictionary<string, string> param)
        {
            foreach (var node in Nodes)
            {
                node.WriteText(writer, param);
            }
        }

        #endregion
    }
}

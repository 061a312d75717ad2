/*
 * Groups object nodes so they act as one: XAML content goes into Nodes, and DealObject passes the
 * same writer and parameters to each child in collection order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    [ContentProperty("Nodes")]
    public class CollectionObjectNode : IObjectNode
    {
        public CollectionObjectNode()
        {
            Nodes = new Collection<IObjectNode>();
        }

        public Collection<IObjectNode> Nodes
        {
            get;
            set;
        }


        public void DealObject(IObjectWriter writer, IDictionary<string, object> param)
        {
            // An empty collection writes nothing.
            foreach (IObjectNode node in Nodes)
            {
                node.DealObject(writer, param);
            }
        }
    }
}

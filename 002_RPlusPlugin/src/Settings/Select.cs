/*
 * Acts as a switch over object nodes: Condition is evaluated to one value, each Case's Value node
 * is evaluated the same way in order, and the Node of the first case whose value equals the key
 * writes to the caller's writer. When no case matches, Other writes instead if it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    [ContentProperty("Cases")]
    public class Select : IObjectNode
    {
        public Select()
        {
            Cases = new Collection<Case>();
        }

        public Collection<Case> Cases
        {
            get;
            set;
        }

        public IObjectNode Condition
        {
            get;
            set;
        }

        public IObjectNode Other
        {
            get;
            set;
        }


        public void DealObject(IObjectWriter writer, IDictionary<string, object> param)
        {
            // The key is whatever single object Condition writes; if it writes nothing, the key is
            // null and the Equals call below throws.
            var key = new SingleObjectSelect() { ObjectNode = Condition }.Generate(param);
            bool flag = false;
            object objValue;
            foreach (Case c in Cases)
            {
                objValue = new SingleObjectSelect() { ObjectNode = c.Value }.Generate(param);
                // The key's Equals decides, so boxed values must match in type as well: 2 as int
                // matches 2 as int but not 2 as long.
                if (key.Equals(objValue))
                {
                    c.Node.DealObject(writer, param);
                    flag = true;
                    // Only the first matching case runs; later cases with equal values are
                    // skipped.
                    break;
                }
            }

            // With no match and Other unset, nothing is written.
            if (!flag && Other != null)
            {
                Other.DealObject(writer, param);
            }

        }
    }
}

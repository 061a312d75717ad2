/*
 * Evaluates an object node to one value by running it against a private writer that keeps the
 * object written. Generate creates a fresh collector on each call, so calls do not share results.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    [ContentProperty("ObjectNode")]
    public class SingleObjectSelect
    {
        private class Selector : IObjectWriter
        {
            private Object _Content = null;
            #region IObjectWriter Members

            public void WriteObject(object o)
            {
                // A second non-null write throws InvalidOperationException; writing null leaves
                // the slot empty and still allows a later write.
                if (_Content != null)
                {
                    throw new InvalidOperationException();
                }

                _Content = o;
            }

            #endregion

            public Object Content
            {
                get
                {
                    return _Content;
                }
            }
        }

        public IObjectNode ObjectNode { get; set; }

        public Object Generate(IDictionary<string, object> properties)
        {
            Selector selector = new Selector();
            ObjectNode.DealObject(selector, properties);
            // A node that writes nothing yields null.
            return selector.Content;
        }


    }
}

/*
 * A line-break node for both output paths: as text it writes a newline to the writer, and as an
 * object it passes Environment.NewLine to the object writer.
 */
using RPlusPluginCommon.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace RPlusPlugin.Settings
{
    public class Br : ITextNode, IObjectNode
    {
        public void WriteText(TextWriter writer, IDictionary<string, string> param)
        {
            writer.WriteLine();
        }

        public void DealObject(IObjectWriter writer, IDictionary<string, object> param)
        {
            writer.WriteObject(Environment.NewLine);
        }
    }
}

/*
 * Holds one key/value pair. Save writes it into the file and section named by the IniPath that the
 * enclosing section filled. ToString renders it as key="value", so Key a and Value b give a="b".
 */
using RPlusPluginCommon.Implements;

namespace RPlusPlugin.IniHelper
{
    public class IniEntry
     : IniObject
    {
        /// <summary>Key</summary>
        public string Key { get; set; }

        /// <summary>Value</summary>
        public string Value { get; set; }


        public override void Save(IniPath path)
        {
            RPlusPluginHelper.SetProfileEntry(path.IniSectionName, Key, Value, path.IniFileName);
        }

        public override string ToString()
        {
            return Key + "=\"" + Value + "\"";
        }

    } // class IniEntry


} // namespace RPlusPlugin.IniHelper

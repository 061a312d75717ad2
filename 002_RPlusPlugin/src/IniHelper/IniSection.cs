/*
 * A named group of IniEntry children. Save writes the name into the shared IniPath before the
 * entries save, so each entry is written under this section. Entry finds the first entry with a
 * matching key. ToString renders a [name] header followed by one key="value" line per entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RPlusPluginCommon.Implements;

namespace RPlusPlugin.IniHelper
{
    public class IniSection
    : IniContainer<IniEntry>
    {
        string _Name;


        public IniSection(string name)
        {
            _Name = name;
        }

        public IniSection(string name, object content)
        {
            _Name = name;
            Add(content);
        }

        public IniSection(string name, params object[] contents)
        {
            _Name = name;
            Add(contents);
        }


        protected override void FillPath(IniPath path)
        {
            // This overwrites the path's section name, so one IniPath object can serve each
            // section in turn while the document saves.
            path.IniSectionName = Name;
        }


        public IEnumerable<IniEntry> Entries()
        {
            return new ConstantEnumerable<IniEntry>(Elements);
        }

        public IniEntry Entry(string name)
        {
            // Keys are compared exactly and case-sensitively; returns null when none matches.
            return Elements.Where(u => u.Key == name).FirstOrDefault();
        }

        public override string ToString()
        {
            // For Name "a" and one entry k=v, this yields two lines: [a], then k="v".
            var content = new StringBuilder(string.Format("[{0}]", Name));
            content.AppendLine();

            foreach (var entry in Entries())
            {
                content.AppendLine(entry.ToString());
            }

            return content.ToString();
        }


        /// <summary>セクション名を指定する。</summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

    } // class iniSection


} // namespace RPlusPlugin.IniHelper

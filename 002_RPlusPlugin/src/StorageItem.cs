/*
 * Represents one installed program as a pair of config sections plus pending in-memory edits. The
 * installed section supplies the Id (its Name) and the display Name (its Content), and the program
 * section holds parameters as named subsections. Id, Name and SetParam override these values
 * without touching the original sections, and the Copy methods build new StaticConfigSection trees
 * that merge the overrides with the originals for saving. Tag records how the item entered the
 * list or that it is marked removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPlusPluginCommon.Interfaces;
using RPlusPluginCommon.Implements;

namespace RPlusPlugin
{
    /// <summary>
    /// 一个存储项目
    /// </summary>
    public class StorageItem
    {
        /// <summary>
        /// Source of Id and Name whenever they are not overridden.
        /// </summary>
        private IConfigSection InstalledSection = null;

        /// <summary>
        /// Stored parameters as named subsections; TryGetParam, GetParams and CopyProgramSection
        /// read it on every call.
        /// </summary>
        private IConfigSection ProgramSection = null;

        private String _Id;
        private string _Name;

        /// <summary>
        /// Parameter overrides from SetParam; a null value hides the stored parameter of the same
        /// name.
        /// </summary>
        private Dictionary<String, String> Params = new Dictionary<String, String>(); 

        public StorageItem(IConfigSection installed, IConfigSection program, ItemTag tag)
        {
            InstalledSection = installed;
            ProgramSection = program;
            Tag = tag;
        }

        /// <summary>
        /// 标记项目已经删除
        /// </summary>
        public void MarkDeleted()
        {
            // Marking only changes the tag; StructStorage filters removed items out of GetItems
            // and therefore out of Save.
            Tag = ItemTag.Removed;
        }

        public ItemTag Tag
        {
            get;
            private set;
        }

        public IConfigSection CopyInstalledSection()
        {
            // The copy uses the current Id and Name, so an item with overridden values is saved
            // under them.
            return new StaticConfigSection()
            {
                Name = Id,
                Content = Name
            };
        }

        public IConfigSection CopyProgramSection()
        {
            List<IConfigSection> sections = new List<IConfigSection>();

            // Example: stored A=1 and B=2 with overrides B=9 and C=null give A=1 and B=9; C is
            // dropped because its override is null.
            var paramNames = ProgramSection.Subsections().Select(u => u.Name).Concat(Params.Keys).Distinct();
            foreach( var i in paramNames )
            {
                string newValue = null;
                var findValue = TryGetParam(i, out newValue);
                if (findValue)
                {
                    StaticConfigSection subSection = new StaticConfigSection()
                    {
                        Name = i,
                        Content = newValue
                    };
                    sections.Add(subSection);
                }
            }

            // The copy is named by the current Name, which is how StructStorage finds it again
            // from the installed entry's Content, and keeps the stored section's Content.
            StaticConfigSection result = new StaticConfigSection()
                {
                    Name = Name,
                    Content = ProgramSection.Content
                };

            result.SetSubsections(sections.ToArray());

            return result;
        }

        public String Id
        {
            get
            {
                // Null means not overridden; an empty string set here still counts as an override.
                return _Id == null? InstalledSection.Name:_Id;
            }
            set
            {
                this._Id = value;
            }
        }

        public string Name
        {
            get
            {
                return _Name == null? InstalledSection.Content : _Name;
            }
            set
            {
                this._Name = value;
            }
        }

        public void SetParam(String name, String value)
        {
            // Setting null removes the parameter from the merged view; the override entry itself
            // stays.
            Params[name] = value;
        }

        public bool TryGetParam(String name, out string retValue)
        {
            bool findValue = Params.TryGetValue(name, out retValue);
            if (findValue)
            {
                // An override always wins over a stored value, and a null override reports the
                // name as not found.
                return retValue != null;
            }

            // Otherwise the first stored subsection whose name matches exactly, case-sensitively,
            // supplies the value.
            var section = ProgramSection.Subsections().Where(u => u.Name == name).FirstOrDefault();
            if (section != null)
            {
                retValue = section.Content;
                return true;
            }

            return false;
        }

        public IDictionary<String, String> GetParams()
        {
            Dictionary<String, String> paramList = new Dictionary<String, String>();

            // Same merge as CopyProgramSection, returned as a new dictionary that callers can
            // change without affecting this item.
            var paramNames = ProgramSection.Subsections().Select(u => u.Name).Concat(Params.Keys).Distinct();
            foreach (var i in paramNames)
            {
                string newValue = null;
                var findValue = TryGetParam(i, out newValue);
                if (findValue)
                {
                    paramList.Add(i, newValue);
                }
            }

            return paramList;
        }
    }
}

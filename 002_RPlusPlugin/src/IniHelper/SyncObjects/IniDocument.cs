/*
 * Represents an INI file as the root node, which reads its section names lazily and keeps local
 * changes in separate lists. AppendSection parents a section to this document and queues it in
 * _AppendedSections. RemoveSection drops a section from the loaded or the appended list and
 * records the names of removed loaded sections, so later reloads filter them out. Each change
 * moves _SectionsTimeStamp to now, and that makes ToString rebuild its cached text. The root holds
 * no entries of its own, and its description is the raw file text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RPlusPlugin.IniHelper.SyncObjects
{
    public class IniDocument
    : IniSectionBase
    {
        IniSection _HandlingSection;

        /// <summary>
        /// The empty name, the current time as file stamp and init false leave sections unloaded,
        /// so the first Sections() call reads them.
        /// </summary>
        protected IniDocument(string filePath)
        : base(string.Empty, filePath, DateTime.Now, false)
        {
        }



        protected override IEnumerable<IniEntry> LoadEntries()
        {
            // The document level holds no entries; the base replaces this null with its empty
            // array.
            return null;
        }

        public override void AppendSection(IniSection section)
        {
            if (section == null)
            {
                return;
            }

            // If assigning section.Parent below calls back into AppendSection for the same
            // section, that nested call returns here instead of recursing.
            if (_HandlingSection == section)
            {
                return;
            }

            try
            {
                _HandlingSection = section;
                section.Parent = this;
            }
            finally
            {
                // Cleared in finally, so a throwing Parent setter cannot leave the guard set and
                // block later calls for this section.
                _HandlingSection = null;
            }

            // Appending the same section twice changes nothing; only a real addition moves the
            // stamp.
            if (!_AppendedSections.Contains(section))
            {
                _AppendedSections.Add(section);
                _SectionsTimeStamp = DateTime.Now;
            }
        }

        public override void RemoveSection(IniSection section)
        {
            if (section == null)
            {
                return;
            }

            // The same re-entry guard as in AppendSection, for removals started while a Parent
            // assignment is in progress.
            if (_HandlingSection == section)
            {
                return;
            }

            if (section.Parent != this)
            {
                throw new ArgumentException(string.Format("Section {0} isn't a child of this section.", section));
            }

            var removeFromLoaded = false;

            if (_Sections != null)
            {
                // Checks membership before filtering, so only sections that came from the file get
                // their names recorded; appended ones simply leave _AppendedSections.
                removeFromLoaded = _Sections.Where(u => u == section).Any();
                _Sections = _Sections.Where(u => u != section).ToArray();
            }

            _AppendedSections.Remove(section);

            // The name is recorded once, and TryLoadSections filters by name, so every loaded
            // section with that name stays hidden after a reload.
            if (removeFromLoaded && !_RemovedSections.Contains(section.Name))
            {
                _RemovedSections.Add(section.Name);
            }

            _SectionsTimeStamp = DateTime.Now;
        }

        public override void RemoveSection(string name)
        {
            if (name == null)
            {
                return;
            }

            var removeAny = false;

            // Sections(name) returns an array snapshot, so removing sections inside the loop does
            // not disturb the iteration.
            foreach (var it in Sections(name))
            {
                RemoveSection(it);

                removeAny = true;
            }

            if (removeAny)
            {
                _SectionsTimeStamp = DateTime.Now;
            }
        }

        /// <summary>ファイルから要素群を読み込む。</summary>
        protected override IEnumerable<IniSection> LoadSections()
        {
            var sectionNames = RPlusPluginHelper.GetProfileEntry(null, null, null, FilePath);

            // ToArray fixes the result, so the section objects are created once per load and not
            // on each enumeration.
            return sectionNames.Select(u => new IniSection(u, this)).ToArray();
        }

        protected override string LoadDescription()
        {
            // Reads the whole file each time the description is rebuilt; File.ReadAllText throws
            // if the file is missing.
            return System.IO.File.ReadAllText(FilePath);
        }


        /// <summary>
        /// Nothing is read here; the file is first read when Sections() or ToString() is called.
        /// </summary>
        public static IniDocument Load(string filePath)
        {
            return new IniDocument(filePath);
        }

    } // class iniDocument


} // namespace RPlusPlugin.IniHelper.SyncObjects

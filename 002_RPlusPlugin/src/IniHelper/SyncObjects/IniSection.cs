/*
 * Keeps one INI section's entries in memory and tracks how they differ from the file. Entries
 * added since loading go into an appended list. Keys of removed entries that had been loaded from
 * the file go into a removed-key list. Each change stamps the entries timestamp. Loading reads the
 * section from FilePath through the helper and wraps each item as an entry owned by this section,
 * and assigning a parent registers the section there and takes its file timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RPlusPlugin.IniHelper.SyncObjects
{
    /// <summary>
    /// Represents a section in an INI file
    /// </summary>
    public class IniSection : IniSectionBase
    {
        /// <summary>
        /// A working value, used while the entry's parent is being set
        /// </summary>
        private IniEntry _HandlingEntry;

        /// <summary>
        /// Constructor for subsection inheritance
        /// </summary>
        /// <param name="name"></param>
        /// <param name="section"></param>
        public IniSection(string name, IniSectionBase section) : base(name, section) {}

        /// <summary>
        /// Constructor that creates a section instance that isn't synchronized with a file
        /// </summary>
        /// <param name="name"></param>
        public IniSection(string name) : base(name, null, DateTime.MinValue, true) {}
        
        /// <summary>
        /// Appends an entry to this section.
        /// </summary>
        public override void AppendEntry(IniEntry entry)
        {
            if (entry == null) { return; }
            // A call for the entry already being handled returns here, so a nested call made while
            // entry.Parent is being set does not run the append or removal a second time.
            if (_HandlingEntry == entry)  //< already handling
            {
                return;
            }
            
            try
            {
                _HandlingEntry = entry;
                entry.Parent = this;
            }
            finally
            {
                // Clearing in finally runs even if setting the parent throws, so later calls for
                // this entry are not skipped by the guard above.
                _HandlingEntry = null;
            }
            // The Contains check stops duplicates: appending an entry that is already here keeps one copy
            // and leaves the timestamp unchanged.
            if (!_AppendedEntries.Contains(entry) && (_Entries == null || !_Entries.Contains(entry)))
            {
                _AppendedEntries.Add(entry);
                _EntriesTimeStamp = DateTime.Now;
            }
        }
        
        /// <summary>
        /// Removes an entry
        /// </summary>
        public override void RemoveEntry(IniEntry entry)
        {
            if (entry == null) { return; }
            if (_HandlingEntry == entry) //< already handling
            {
                return;
            }

            if(entry.Parent != this)
            {
                throw new ArgumentException(string.Format("Entry {0} isn't a child of this  section.", entry));
            }
            bool ExistsInFile=false;
            if (_Entries != null)
            {
                // ExistsInFile is true only for an entry among the loaded _Entries; an entry that
                // was only appended is dropped without recording its key.
                ExistsInFile = _Entries.Where(u => u == entry).Any();
                _Entries = _Entries.Where(u => u != entry).ToArray();
            }
            _AppendedEntries.Remove(entry);
            // A key is recorded once, even if several loaded entries with that key are removed.
            if (ExistsInFile && !_RemovedEntries.Contains(entry.Key))
            {
                _RemovedEntries.Add(entry.Key);
            }
            _EntriesTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Removes the entries with the given key from the section
        /// </summary>
        public override void RemoveEntry(string name)
        {
            if (name == null) { return; }
            var ents = Entries(name);
            bool changed = false;
            foreach (var ent in ents)
            {
                // Each match goes through RemoveEntry(IniEntry), which throws if the entry's
                // parent is not this section.
                RemoveEntry(ent);
                changed = true;
            }
            if (changed)
            {
                _EntriesTimeStamp = DateTime.Now;
            }
        }

        /// <summary>
        /// Retrieves the entries of this section from the file
        /// </summary>
        protected override IEnumerable<IniEntry> LoadEntries()
        {
            // ToArray fixes the wrapped entries once, so enumerating the result again does not
            // build new IniEntry objects.
            var tmp = RPlusPluginHelper.GetProfileEntry(Name, null, null, FilePath);
            return tmp.Select(u => new IniEntry(this, u)).ToArray();
        }

        /// <summary>
        /// Sets the parent section.
        /// </summary>
        public override IniSectionBase Parent
        {
            set
            {
                // A section that already has a parent can be detached with null but not moved to
                // another parent; that case throws.
                if (_Section != null && value != null)
                {
                    throw new Exception("");
                }
                if (_Section == value) { return; }
                // Detaching resets FileTimeStamp to MinValue; attaching first registers this
                // section with the new parent, then copies its file timestamp.
                if (value == null)
                {
                    FileTimeStamp = DateTime.MinValue;
                }
                else
                {
                    value.AppendSection(this);
                    FileTimeStamp = value.FileTimeStamp;
                }
                _Section = value;
                _EntriesTimeStamp = DateTime.Now;
                _SectionsTimeStamp = DateTime.Now;

            }
        }
    }
}

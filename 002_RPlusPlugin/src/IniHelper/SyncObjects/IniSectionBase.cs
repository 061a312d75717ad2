/*
 * Base for a node of an INI file that can hold both entries and child sections, cached in memory
 * and kept in step with the file by time stamps. Each kind has three lists: items loaded from the
 * file, items added locally, and names removed locally, which every reload filters out.
 * TryLoadEntries and TryLoadSections reload through the virtual LoadEntries and LoadSections when
 * nothing is cached or the cache is older than FileTimeStamp. Flush pushes child sections, entries
 * and deletions to the file and then moves FileTimeStamp to now. The members that append, remove
 * or reparent throw here unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RPlusPlugin.IniHelper.SyncObjects
{
    public class IniSectionBase
    : IniObject
    {
        /// <summary>
        /// Parent node; null for the document root.
        /// </summary>
        protected IniSectionBase _Section;
        string _Name;

        /// <summary>
        /// Stamp of the cached _Description, compared with ValueTimeStamp in ToString.
        /// </summary>
        DateTime _DescTimeStamp = DateTime.MinValue;
        string _Description;


        /// <summary>
        /// When _Entries was last loaded or changed; MinValue forces a load on first access.
        /// </summary>
        protected DateTime _EntriesTimeStamp;
        protected IEnumerable<IniEntry> _Entries;
        /// <summary>
        /// Entries added locally; Flush writes them and folds them into _Entries when it is loaded.
        /// </summary>
        protected List<IniEntry> _AppendedEntries = new List<IniEntry>();
        /// <summary>
        /// Keys deleted locally; loads filter them out and Flush deletes them from the file.
        /// </summary>
        protected List<string> _RemovedEntries = new List<string>();

        protected DateTime _SectionsTimeStamp;
        protected IEnumerable<IniSection> _Sections;
        protected List<IniSectionBase> _AppendedSections = new List<IniSectionBase>();
        /// <summary>
        /// Names of removed loaded sections; TryLoadSections filters them out of every later load.
        /// </summary>
        protected List<string> _RemovedSections = new List<string>();


        /// <summary>
        /// Child node: inherits the parent's path and file stamp, and the MinValue stamps with null
        /// lists make the first access load both.
        /// </summary>
        protected IniSectionBase(string name, IniSectionBase section)
        {
            FilePath = section.FilePath;
            _Name = name;
            _Section = section;
            FileTimeStamp = section.FileTimeStamp;
            _SectionsTimeStamp = DateTime.MinValue;
            _EntriesTimeStamp = DateTime.MinValue;
        }

        protected IniSectionBase(string name, string path, DateTime fileTimeStamp, bool init)
        {
            FilePath = path;
            _Name = name;
            _Section = null;
            FileTimeStamp = fileTimeStamp;

            // With init true, the node starts with empty lists stamped now, so no load happens
            // until FileTimeStamp moves past the construction time.
            if (init)
            {
                _Sections = _NullSections;
                _Entries = _NullEntries;
                _SectionsTimeStamp = DateTime.Now;
                _EntriesTimeStamp = DateTime.Now;
            }
            else
            {
                _SectionsTimeStamp = DateTime.MinValue;
                _EntriesTimeStamp = DateTime.MinValue;
            }
        }


        void ImpDeleteEntry(string name)
        {
            // Called by Flush for each removed key, with this node's Name as the section and a
            // null value.
            RPlusPluginHelper.SetProfileEntry(Name, name, null, FilePath);
        }

        public void Flush()
        {
            // Child sections flush first; Sections() loads them if they are not cached.
            foreach (var it in Sections())
            {
                it.Flush();
            }

            // Entries that were never loaded are not touched.
            if (_Entries != null)
            {
                foreach (var it in _Entries)
                {
                    it.Flush();
                }
            }

            // Deletions run before appended entries are written, so a key that is both removed and
            // appended ends up written to the file.
            foreach (var it in _RemovedEntries)
            {
                ImpDeleteEntry(it);
            }
            _RemovedEntries.Clear();

            foreach (var it in _AppendedEntries)
            {
                it.Flush();
            }
            if (_Entries != null)
            {
                // The merge happens only when _Entries is loaded. Otherwise the appended entries
                // are just cleared after being written and return only through a later
                // LoadEntries.
                _Entries = _Entries.Concat(_AppendedEntries).ToArray();
            }
            _AppendedEntries.Clear();

            // With FileTimeStamp now later than both list stamps, the next Entries() or Sections()
            // call reloads from the file.
            FileTimeStamp = DateTime.Now;
        }




        /// <summary>名前</summary>
        public virtual string Name
        {
            get
            {
                return _Name;
            }
        }


        /// <summary>
        /// Default text: a [Name] header, then one line per entry from Entries(), which may trigger
        /// a load; child sections are not included.
        /// </summary>
        protected virtual string LoadDescription()
        {
            var sb = new StringBuilder();

            sb.AppendLine(string.Format("[{0}]", Name));

            foreach (var entry in Entries())
            {
                sb.AppendLine(entry.ToString());
            }

            return sb.ToString();
        }

        public override string ToString()
        {
            // Rebuilt when either list stamp is later than the last build. For example,
            // AppendSection moves _SectionsTimeStamp to now, so the next call rebuilds.
            if (_DescTimeStamp < ValueTimeStamp || _Description == null)
            {
                _Description = LoadDescription();

                if (_Description == null)
                {
                    _Description = base.ToString();
                }

                // Read after LoadDescription, which may have loaded entries and moved their stamp,
                // so a fresh build is not at once seen as stale.
                _DescTimeStamp = ValueTimeStamp;
            }

            return _Description;
        }


        /// <summary>値の最終更新日時</summary>
        protected DateTime ValueTimeStamp
        {
            get
            {
                // The later of the two list stamps: entries at T1 and sections at T2 > T1 give T2.
                if (_EntriesTimeStamp > _SectionsTimeStamp)
                {
                    return _EntriesTimeStamp;
                }

                return _SectionsTimeStamp;
            }
        }


        /// <summary>
        /// Shared empty array that stands for a loaded but empty entry list, so _Entries is never
        /// null after a load.
        /// </summary>
        private static IniEntry[] _NullEntries = new IniEntry[0];

        public virtual IniSectionBase Parent
        {
            get
            {
                return _Section;
            }
    
            set
            {
                throw new Exception("");
            }
        }

        public virtual void AppendEntry(IniEntry entry)
        {
            throw new Exception("");
        }

        /// <summary>要素を削除する。</summary>
        public virtual void RemoveEntry(string name)
        {
            throw new Exception("");
        }

        public virtual void RemoveEntry(IniEntry entry)
        {
            throw new Exception("");
        }


        /// <summary>ファイルから要素を読み込む。</summary>
        protected virtual IEnumerable<IniEntry> LoadEntries()
        {
            return null;
        }

        /// <summary>要素を読み込む。</summary>
        void TryLoadEntries()
        {
            if (_Entries == null || _EntriesTimeStamp < FileTimeStamp)
            {
                var entries = LoadEntries();
                // Keys removed locally are filtered out on every reload, so a deletion that is not
                // yet flushed stays hidden even after the file is reread.
                _Entries = entries == null ? null : entries.Where(u => !_RemovedEntries.Contains(u.Key)).ToArray();

                if (_Entries == null)
                {
                    _Entries = _NullEntries;
                }
            }

            // The stamp never moves backwards, so a stamp set later than FileTimeStamp, as with
            // init, is kept.
            if (_EntriesTimeStamp < FileTimeStamp)
            {
                _EntriesTimeStamp = FileTimeStamp;
            }
        }


        /// <summary>要素群を列挙する。</summary>
        public IEnumerable<IniEntry> Entries()
        {
            TryLoadEntries();

            // Appended entries follow the loaded ones, and ToArray hands the caller a snapshot.
            return _Entries.Concat(_AppendedEntries).ToArray();
        }

        /// <summary>要素群を列挙する。</summary>
        public IEnumerable<IniEntry> Entries(string name)
        {
            // Keys are compared exactly; several entries can share a key, and Entry returns the
            // first of them.
            return Entries().Where(u => u.Key == name).ToArray();
        }


        /// <summary>要素を取得する。</summary>
        public IniEntry Entry(string name)
        {
            return Entries(name).FirstOrDefault();
        }


        private static IniSection[] _NullSections = new IniSection[0];

        public virtual void AppendSection(IniSection section)
        {
            throw new Exception("");
        }

        public virtual void RemoveSection(string section)
        {
            throw new Exception("");
        }

        public virtual void RemoveSection(IniSection section)
        {
            throw new Exception("");
        }

        protected virtual IEnumerable<IniSection> LoadSections()
        {
            return null;
        }

        protected void TryLoadSections()
        {
            // Reloads under the same rule as entries: nothing cached, or the cache older than the
            // file stamp.
            if (_Sections == null || _SectionsTimeStamp < FileTimeStamp)
            {
                var sections = LoadSections();
                if (sections == null)
                {
                    _Sections = _NullSections;
                }
                else
                {
                    // Filtering is by name, so each loaded section whose name was removed is
                    // dropped.
                    _Sections = sections.Where(u => !_RemovedSections.Contains(u.Name)).ToArray();
                }

                if (_Sections == null)
                {
                    _Sections = _NullSections;
                }
            }

            if (_SectionsTimeStamp < FileTimeStamp)
            {
                _SectionsTimeStamp = FileTimeStamp;
            }
        }


        /// <summary>セクション群を列挙する。</summary>
        public IEnumerable<IniSection> Sections()
        {
            TryLoadSections();

            // Returns the cached array itself; RemoveSection replaces that array instead of
            // changing it in place.
            return _Sections;
        }

        /// <summary>セクション群を列挙する。</summary>
        public IEnumerable<IniSection> Sections(string name)
        {
            // An array snapshot, so callers such as RemoveSection(string) can remove sections
            // while iterating over it.
            return Sections().Where(u => u.Name == name).ToArray();
        }


        /// <summary>セクションを取得する。</summary>
        public IniSection Section(string name)
        {
            return Sections().Where(u => u.Name == name).FirstOrDefault();
        }


    } // class IniSectionBase


} // namespace RPlusPlugin.IniHelper.SyncObjects

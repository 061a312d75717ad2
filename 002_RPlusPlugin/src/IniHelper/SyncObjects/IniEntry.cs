/*
 * A key/value pair bound to a file section that reads its value lazily and writes it back only
 * when it changed. Two stamps drive this: FileTimeStamp, copied from the owning section, and
 * _ValueTimeStamp, which marks when the value in memory was last loaded or set. The value is
 * reloaded when it is unset or older than FileTimeStamp. Flush writes only when the value is
 * newer. An entry built from a key and value has no section or path until Parent is assigned, and
 * that assignment registers it through AppendEntry.
 */
using System;
using System.Linq;

namespace RPlusPlugin.IniHelper.SyncObjects
{
    public class IniEntry
    : IniObject
    {
        IniSectionBase _Section;
        string _Key;
        string _Value;
        string _Description;

        DateTime _ValueTimeStamp;
        DateTime _DescTimeStamp = DateTime.MinValue;

        /// <summary>
        /// Bound entry: the value is left null, so the first read of Value loads it from the file.
        /// </summary>
        public IniEntry(IniSectionBase section, string key)
        {
            FilePath = section.FilePath;
            _Section = section;
            _Key = key;
            _Value = null;
            FileTimeStamp = section.FileTimeStamp;
            _ValueTimeStamp = DateTime.MinValue;
        }

        /// <summary>
        /// Detached entry: the value is kept in memory with no path. When Parent is assigned later,
        /// the setter stamps the value as newer than the section's file stamp, so the next Flush
        /// writes it.
        /// </summary>
        public IniEntry(string key, string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            FilePath = null;
            _Section = null;
            _Key = key;
            _Value = value;
            FileTimeStamp = DateTime.MinValue;
            _ValueTimeStamp = DateTime.Now;
        }


        /// <summary>Key</summary>
        public string Key
        {
            get
            {
                // A null key becomes an empty string on first read, so Key never returns null.
                if (_Key == null)
                {
                    _Key = string.Empty;
                }

                return _Key;
            }
        }


        void TryLoadValue()
        {
            // With _ValueTimeStamp at MinValue and FileTimeStamp T, the file is read and the stamp
            // set to T. Later reads use the cache until FileTimeStamp moves past T.
            if (_Value == null || _ValueTimeStamp < FileTimeStamp)
            {
                var value = RPlusPluginHelper.GetProfileEntry(_Section.Name, _Key, null, FilePath);

                if (value != null)
                {
                    // Only the first returned value is used; an empty or null result leaves an
                    // empty string.
                    _Value = value.FirstOrDefault();
                }

                if (_Value == null)
                {
                    _Value = string.Empty;
                }

                // Stamped with the file stamp and not the current time, so Flush sees a freshly
                // loaded value as unchanged and does not write it back.
                _ValueTimeStamp = FileTimeStamp;
            }
        }

        /// <summary>Value</summary>
        public string Value
        {
            get
            {
                TryLoadValue();

                return _Value;
            }

            set
            {
                // Only a different value moves the stamp; assigning null stores an empty string.
                if (_Value != value)
                {
                    _Value = value;

                    if (_Value == null)
                    {
                        _Value = string.Empty;
                    }

                    _ValueTimeStamp = DateTime.Now;
                }
            }
        }


        public void Flush()
        {
            // Skips values whose stamp is not newer than the file stamp, so flushing an entry that
            // was only read makes no file write.
            if (_ValueTimeStamp <= FileTimeStamp)
            {
                return;
            }

            RPlusPluginHelper.SetProfileEntry(_Section.Name, _Key, _Value, FilePath);
        }


        public IniSectionBase Parent
        {
            get
            {
                return _Section;
            }

            set
            {
                // An entry belongs to at most one section. Moving it straight to another section
                // throws, so it must first be set to null.
                if (_Section != null && value != null && _Section != value)
                {
                    throw new Exception("");
                }

                if (_Section == value)
                {
                    return;
                }

                if (value == null)
                {
                    FileTimeStamp = DateTime.MinValue;
                }
                else
                {
                    // AppendEntry runs before any field changes, so if it throws, the entry keeps
                    // its old section, path and stamps.
                    value.AppendEntry(this);

                    FileTimeStamp = value.FileTimeStamp;
                }

                _Section = value;
                FilePath = value == null ? null : value.FilePath;
                // Stamped now after attaching or detaching, so the value counts as newer than the
                // new file stamp and is written on the next Flush.
                _ValueTimeStamp = DateTime.Now;
            }
        }

        protected string LoadDescription()
        {
            return string.Format("{0}=\"{1}\"", Key, Value);
        }

        public override string ToString()
        {
            // Loads the value first, so the description reflects the file or the latest
            // assignment.
            TryLoadValue();

            if (_DescTimeStamp < _ValueTimeStamp || _Description == null)
            {
                _Description = LoadDescription();

                if (_Description == null)
                {
                    _Description = base.ToString();
                }
            }

            return _Description;
        }


    } // class IniEntry


} // namespace RPlusPlugin.IniHelper.SyncObjects

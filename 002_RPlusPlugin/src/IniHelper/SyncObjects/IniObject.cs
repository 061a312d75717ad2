/*
 * Shared base holding the file path and file time stamp, which sections and entries copy from
 * their parent.
 */
using System;

namespace RPlusPlugin.IniHelper.SyncObjects
{
    public class IniObject
    {
        protected internal string FilePath { get; set; }

        protected internal DateTime FileTimeStamp { get; set; }
    }


} // namespace RPlusPlugin.IniHelper.SyncObjects

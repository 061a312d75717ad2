/*
 * Flags that tell a page which of the cancel, commit, default and help actions it offers. All of
 * them are false by default.
 */
using System;

namespace RPlusPluginCommon.Structs
{
    public class PageSetting
    {
        public Boolean CanCancel { get; set; }
        public Boolean CanCommit { get; set; }
        public Boolean CanDefault { get; set; }
        public Boolean CanHelp { get; set; }
    }
}

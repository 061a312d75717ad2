/*
 * Defines a string key paired with a RegistryValue, and EntryGroup, a plain ordered collection of
 * such entries.
 */
using System;

namespace RPlusPlugin.Settings
{
    public class EntryGroup : System.Collections.ObjectModel.Collection<RegistryKeyValueEntry>
    { }

    public class RegistryKeyValueEntry
    {
        public String Key { get; set; }

        public RegistryValue Value { get; set; }
    }
}

/*
 * Keeps an in-memory list of StorageItem objects backed by an IConfigStorage tree. Loading reads
 * the INSTALLEDPROGRAMS section, whose subsections carry each program's Id and Name, and pairs
 * each with the root subsection named by that Name. Removing only tags an item and adding only
 * appends one, so nothing is written until Save rebuilds the tree from the visible items and hands
 * it to storage under a named mutex. Reload throws away every unsaved change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPlusPluginCommon.Interfaces;
using RPlusPluginCommon.Implements;
using System.Threading;

namespace RPlusPlugin
{
    class StructStorage
    {
        private const String INSTALLEDPROGRAMS = "INSTALLEDPROGRAMS";

        private IConfigStorage Storage = null;
        
        private IList<StorageItem> Items = new List<StorageItem>();

        public StructStorage(IConfigStorage storage)
        {
            Storage = storage;
            Reload();
        }

        private static IConfigSection LoadInstalled(IConfigSection root)
        {
            return GetNamedSubsection(root, INSTALLEDPROGRAMS);
        }

        private static IConfigSection GetNamedSubsection(IConfigSection section, String name)
        {
            // Returns the first subsection with exactly that name, or null when there is none.
            return section.Subsections().Where(u => u.Name == name).FirstOrDefault();
        }


        public void LoadItems(IList<StorageItem> list)
        {
            var root = Storage.LoadConfig();

            // The list is cleared before the installed section is checked, so a config without it
            // yields an empty list.
            list.Clear();

            var installedSection = LoadInstalled(root);
            if (installedSection == null)
            {
                return;
            }
            foreach (var i in installedSection.Subsections())
            {
                // If no root subsection has that name, the item is built with a null program
                // section.
                var program = GetNamedSubsection(root, i.Content);
                var item = new StorageItem(i, program, ItemTag.FromRegistry);
                list.Add(item);
            }
        }


        public void Reload()
        {
            LoadItems(Items);
        }

        public StorageItem GetItemByName(String name)
        {
            // Matching is exact and covers only items not removed; with duplicate names the first
            // in load or add order wins.
            return GetItems().Where(u => u.Name == name).FirstOrDefault();
        }

        public IEnumerable<StorageItem> GetItems()
        {
            // Removed items stay in the list until the next Reload but are hidden here, so they
            // are never saved.
            return Items.Where(u => u.Tag != ItemTag.Removed);
        }

        public void RemoveItem(StorageItem item)
        {
            item.MarkDeleted();
        }

        public void RemoveByName(String name)
        {
            var item = GetItemByName(name);
            if (item != null)
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// No check is made for an existing id or name, so duplicates are saved as separate
        /// entries.
        /// </summary>
        public void AddItem(String id, String name, params KeyValuePair<String, String>[] parameters)
        {
            StaticConfigSection installedSection = new StaticConfigSection()
            {
                Name = id,
                Content = name
            };

            StaticConfigSection programSection = new StaticConfigSection()
            {
                Name = name
            };

            var paramSubSection = parameters.Select(u => new StaticConfigSection() { Name = u.Key, Content = u.Value });
            programSection.SetSubsections(paramSubSection.ToArray());
            Items.Add(new StorageItem(installedSection, programSection, ItemTag.Added));
        }

        public void Save()
        {
            bool createNew;

            // The named mutex in the Local namespace serializes saves among processes in the same
            // session; a creator already owns it, while a process that opened an existing one
            // waits.
            using (Mutex mutex = new Mutex(true, "Local\\REGSYNC4RPLUS", out createNew))
            {
                if (!createNew)
                {
                    mutex.WaitOne();
                }

                try
                {
                    StaticConfigSection newInstalledRoot = new StaticConfigSection()
                    {
                        Name = INSTALLEDPROGRAMS
                    };

                    // The installed root lists each visible item's Id and Name, and the new root
                    // holds only the program sections followed by that installed root.
                    newInstalledRoot.SetSubsections(GetItems().Select(u => u.CopyInstalledSection()).ToArray());

                    StaticConfigSection root = new StaticConfigSection();
                    root.SetSubsections(GetItems().Select(u => u.CopyProgramSection()).Concat(new IConfigSection [] { newInstalledRoot }).ToArray());

                    Storage.SaveConfig(root);
                }
                finally
                {
                    // Release runs even if SaveConfig throws, so other processes are not left
                    // waiting.
                    mutex.ReleaseMutex();
                }
            }

        }
    }
}

/*
 * Manages a user-ordered list of display layouts kept in registry-backed stores, works out which
 * of them fit the displays now connected, and applies, saves, tests or zooms layouts through an
 * IDisplayDevice. Built-in presets come from MakeGeneralMapping, and user layouts are added at the
 * front of OrderKeys. GetAvailableDisplayKeys rebuilds storagecache with copies of stored items
 * adjusted to the current connectors. GetDisplayItem reads that cache before the main store, so
 * callers should refresh the keys before reading items. Every successful layout change clears the
 * zoom store, so ZoomResolution starts again from the new layout. Most public methods catch all
 * exceptions and return false, null or a partial result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Display.Storage.RegistryKeyDB;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display
{
    [Guid("772114B8-CCB1-4363-A53A-AC264C974239"), ClassInterface(ClassInterfaceType.None), ProgId("Solvimex.Display.DisplayManager"), ComVisible(true)]
    public partial class DisplayManager : IDisplayManager
    {
        /// <summary>
        /// Main store. It holds every layout item under its key, the ordered key list under
        /// "Order", and per-path monitor info.
        /// </summary>
        private StorageRegistryKey storage = null;
        /// <summary>
        /// Holds per-call copies of items adjusted for the current connections. It is cleared at
        /// the start of GetAvailableDisplayKeys and by RestoreDefault. GetDisplayItem prefers it to
        /// storage, so an adjusted copy overrides the stored item until the next clear.
        /// </summary>
        private StorageRegistryKey storagecache = null;
        /// <summary>
        /// When not null, RestoreDisplayState records the outgoing layout here, keyed by its
        /// connector names and topology. Later restores of resolution-less layouts reuse the
        /// recorded modes.
        /// </summary>
        private StorageRegistryKey storageauto = null;
        /// <summary>
        /// Holds the "Current" baseline layout that ZoomResolution compares against. It is cleared
        /// after every successful layout change.
        /// </summary>
        private StorageRegistryKey storagezoom = null;
        private IDisplayDevice displayDevice = null;
        /// <summary>
        /// In-memory copy of the persisted key order. Each method that changes it writes it back
        /// under "Order". The "conf" and "save" entries are never part of it.
        /// </summary>
        private List<string> OrderKeys = null;
        private ItemConversion commonConConversion = null;
        /// <summary>
        /// Converted snapshot of all display paths, passed to ConvertByMapping when items are read.
        /// It is replaced by GetAvailableDisplayKeys and SaveCurrentDisplayState, and the
        /// SetDisplay* methods build it only when it is null.
        /// </summary>
        private DisplayItem conversionMap = null;
        /// <summary>
        /// When false, MakeGeneralMapping skips the "extend" and "switch" presets and
        /// GetAvailableDisplayKeys hides any Extend or Swap12 item.
        /// </summary>
        private bool IsSupportMM = false;
        /// <summary>
        /// Callback handed to the device as a QueryMultiPath. It turns an index into OrderKeys into
        /// an item through GetDisplayItem, so cache adjustments apply. Out of range gives null,
        /// unlike GetDisplayItem(int), which gives an empty item.
        /// </summary>
        private DisplayItem GetDisplayMultiPath(int index)
        {
            DisplayItem disItem;
            disItem = null;
            if (0 <= index && index < OrderKeys.Count)
            {
                disItem = GetDisplayItem(OrderKeys[index]);
            }
            return disItem;
        }
        /// <summary>
        /// Rebuilds the built-in presets. Each one has its old copy deleted, is filled in and
        /// written, and has its key appended to OrderKeys only if the write succeeds. The resulting
        /// order is internal, clone, external, then extend and switch when IsSupportMM is set.
        /// "conf" and "save" are written but never ordered.
        /// </summary>
        private void MakeGeneralMapping()
        {
            DisplayItem newdisItem;
            DisplayItem newdisItem2;
            DisplayItem newdisItem3;
            DisplayItem newdisItem4;
            newdisItem = new DisplayItem
            {
                Key = "internal"
            };
            // Deleting first also removes the key from OrderKeys and the cache. A repeated call
            // therefore does not leave duplicate keys, and the preset is re-appended at the end.
            DeleteDisplayItem(newdisItem.Key);
            newdisItem.Name = "";
            newdisItem.IsSourceResolution = false;
            newdisItem.IsTargetMonitor = false;
            newdisItem.TopologyId = Topology.Single;
            newdisItem.IsSticky = true;
            newdisItem.IsFavorite = false;
            // Generator lines are resolved later by DisplayScripter against the connected displays
            // and replace fixed path data. This one describes a single source on the LCD device.
            newdisItem.Generator = new string[]
			{
				"<?xml version=\"1.0\"?>\n",
				"<Generator>\n",
				"<Displays>\n",
				"<Display source=\"0\" device=\"LCD\" />\n",
				"</Displays>\n",
				"</Generator>\n"
			};
            // A failed write leaves the key out of OrderKeys, so that preset never appears in the
            // listed keys.
            if (storage.WriteItem(newdisItem.Key, newdisItem))
            {
                OrderKeys.Add(newdisItem.Key);
            }
            if (newdisItem != null)
            {
                ((IDisposable)newdisItem).Dispose();
            }
            newdisItem3 = new DisplayItem
            {
                Key = "clone"
            };
            DeleteDisplayItem(newdisItem3.Key);
            newdisItem3.Name = "";
            newdisItem3.IsSourceResolution = false;
            newdisItem3.IsTargetMonitor = false;
            newdisItem3.TopologyId = Topology.Clone;
            newdisItem3.IsSelectable = true;
            newdisItem3.IsSticky = true;
            newdisItem3.IsFavorite = false;
            // Two display entries share source 0, one on the LCD (or any) device and one on a
            // device that is not LCD.
            newdisItem3.Generator = new string[]
			{
				"<?xml version=\"1.0\"?>\n",
				"<Generator>\n",
				"<Displays>\n",
				"<Display source=\"0\" device=\"LCD,ANY\" />\n",
				"<Display source=\"0\" device=\"!LCD\" />\n",
				"</Displays>\n",
				"</Generator>\n"
			};
            if (storage.WriteItem(newdisItem3.Key, newdisItem3))
            {
                OrderKeys.Add(newdisItem3.Key);
            }
            if (newdisItem3 != null)
            {
                ((IDisposable)newdisItem3).Dispose();
            }
            newdisItem4 = new DisplayItem
            {
                Key = "external"
            };
            DeleteDisplayItem(newdisItem4.Key);
            newdisItem4.Name = "";
            newdisItem4.IsSourceResolution = false;
            newdisItem4.IsTargetMonitor = false;
            newdisItem4.TopologyId = Topology.Single_External;
            newdisItem4.IsSelectable = true;
            newdisItem4.IsSticky = true;
            newdisItem4.IsFavorite = false;
            // Single source on any device that is not LCD.
            newdisItem4.Generator = new string[]
			{
				"<?xml version=\"1.0\"?>\n",
				"<Generator>\n",
				"<Displays>\n",
				"<Display source=\"0\" device=\"!LCD\" />\n",
				"</Displays>\n",
				"</Generator>\n"
			};
            if (storage.WriteItem(newdisItem4.Key, newdisItem4))
            {
                OrderKeys.Add(newdisItem4.Key);
            }
            if (newdisItem4 != null)
            {
                ((IDisposable)newdisItem4).Dispose();
            }
            // The two multi-path presets exist only when multi-monitor support is flagged.
            if (IsSupportMM)
            {
                newdisItem2 = new DisplayItem
                {
                    Key = "extend"
                };
                DeleteDisplayItem(newdisItem2.Key);
                newdisItem2.Name = "";
                newdisItem2.IsSourceResolution = false;
                newdisItem2.IsTargetMonitor = false;
                newdisItem2.TopologyId = Topology.Extend;
                newdisItem2.IsSelectable = true;
                newdisItem2.IsSticky = true;
                newdisItem2.IsFavorite = false;
                // Source 0 goes to the first device found from the listed connector kinds, and
                // source 1 to any other device.
                newdisItem2.Generator = new string[]
				{
					"<?xml version=\"1.0\"?>\n",
					"<Generator>\n",
					"<Displays>\n",
					"<Display source=\"0\" device=\"?:PRIMARY_WHEN_EXTEND:LCD,DISPLAYPORT,DVI,HDMI,RGB\" />\n",
					"<Display source=\"1\" device=\"ANY\" />\n",
					"</Displays>\n",
					"</Generator>\n"
				};
                if (storage.WriteItem(newdisItem2.Key, newdisItem2))
                {
                    OrderKeys.Add(newdisItem2.Key);
                }
                if (newdisItem2 != null)
                {
                    ((IDisposable)newdisItem2).Dispose();
                }
                // The "switch" preset has no Generator. GetAvailableDisplayKeys decides whether it
                // is shown from its Swap12 topology and the current layout alone.
                newdisItem4 = new DisplayItem
                {
                    Key = "switch"
                };
                DeleteDisplayItem(newdisItem4.Key);
                newdisItem4.Name = "";
                newdisItem4.IsSourceResolution = false;
                newdisItem4.IsTargetMonitor = false;
                newdisItem4.IsSticky = true;
                newdisItem4.IsFavorite = false;
                newdisItem4.TopologyId = Topology.Swap12;
                if (storage.WriteItem(newdisItem4.Key, newdisItem4))
                {
                    OrderKeys.Add(newdisItem4.Key);
                }
                if (newdisItem4 != null)
                {
                    ((IDisposable)newdisItem4).Dispose();
                }
            }
            // "conf" is overwritten without a prior delete and is not added to OrderKeys.
            // GetAvailableDisplayKeys lists it only when its stored IsShown is true.
            newdisItem2 = new DisplayItem
            {
                Key = "conf"
            };
            newdisItem2.Name = "";
            newdisItem2.IsSourceResolution = false;
            newdisItem2.IsTargetMonitor = false;
            newdisItem2.IsSticky = true;
            newdisItem2.IsFavorite = false;
            newdisItem2.TopologyId = Topology.Configuration;
            storage.WriteItem(newdisItem2.Key, newdisItem2);
            if (newdisItem2 != null)
            {
                ((IDisposable)newdisItem2).Dispose();
            }
            newdisItem = new DisplayItem
            {
                Key = "save"
            };
            newdisItem.Name = "";
            newdisItem.IsSourceResolution = false;
            newdisItem.IsTargetMonitor = false;
            newdisItem.IsSticky = true;
            // The "save" entry starts shown only when the OS is reported as XP. Later it can be
            // toggled by SetFavoriteItem.
            if (WorkAroundFramework.GetNowOS() == OSType.XP)
            {
                newdisItem.IsShown = true;
            }
            else
            {
                newdisItem.IsShown = false;
            }
            newdisItem.IsFavorite = false;
            newdisItem.TopologyId = Topology.AddFavorite;
            storage.WriteItem(newdisItem.Key, newdisItem);
            // The final order is written once here. The earlier DeleteDisplayItem calls already
            // wrote intermediate orders.
            storage.WriteKeys("Order", OrderKeys);
            if (newdisItem != null)
            {
                ((IDisposable)newdisItem).Dispose();
            }
        }
        /// <summary>
        /// Structural match plus equal names. Two null names count as equal, while one null name
        /// and one set name do not. SetDisplayState uses it to tell whether the applied layout is
        /// already stored under the same name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSameDisplayItem(DisplayItem item1, DisplayItem item2, [MarshalAs(UnmanagedType.U1)] bool isnamechk)
        {
            if (IsSameDisplayItem(item1, item2))
            {
                if (item1.Name != null && item2.Name != null && item1.Name == item2.Name)
                {
                    return true;
                }
                if (item1.Name == null && item2.Name == null)
                {
                    return true;
                }
            }
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSameDisplayItem(DisplayItem item1, DisplayItem item2)
        {
            if (item1.TopologyId != item2.TopologyId)
            {
                return false;
            }
            if (item1.Count != item2.Count)
            {
                return false;
            }
            int same;
            int num;
            int num2;
            num2 = 0;
            num = 0;
            // Every path of item1 is compared against every path of item2. num2 counts all
            // matching pairs, not the distinct paths that matched.
            if (0 < item1.Count)
            {
                do
                {
                    same = 0;
                    if (0 < item2.Count)
                    {
                        do
                        {
                            // Target and source IDs must always agree. SourceMode is checked only
                            // if item2.IsSourceResolution, and TargetDevice only if
                            // item2.IsTargetMonitor.
                            if (item1[num].TargetID == item2[same].TargetID && item1[num].SourceID == item2[same].SourceID && (!item2.IsSourceResolution || !(item1[num].SourceMode != item2[same].SourceMode)) && (!item2.IsTargetMonitor || !(item1[num].TargetDevice != item2[same].TargetDevice)))
                            {
                                num2++;
                            }
                            same = same + 1;
                        }
                        while (same < item2.Count);
                    }
                    num = num + 1;
                }
                while (num < item1.Count);
            }
            int num3;
            // Example: two paths on each side, each matching exactly one path, gives num2 = 2 =
            // Count, so the result is true. If one path finds no partner, num2 = 1 and the result
            // is false. An empty item with count 0 matches another empty item of the same
            // topology.
            if (num2 == item1.Count)
            {
                num3 = 1;
            }
            else
            {
                num3 = 0;
            }
            return num3 != 0;
        }

        /// <summary>
        /// Finds which key in keys describes curitem. An exact structural match wins and stops the
        /// search. Otherwise the first selectable key with the same topology is used, and if there
        /// is none the result is "internal". An empty curitem gives "internal", and any exception
        /// returns the value held at that moment.
        /// </summary>
        private string GetCurrentKey(string[] keys, DisplayItem curitem)
        {
            string text;
            DisplayItem item;
            string text3;
            string result;
            result = "internal";
            text3 = null;
            try
            {
                if (curitem.Count > 0)
                {
                    string[] array;
                    array = keys;
                    int i;
                    bool same = false;
                    for (i = 0; i < array.Length; i = i + 1)
                    {
                        text = array[i];
                        item = GetDisplayItem(text);
                        // text3 keeps only the first candidate. It is set before the exact-match
                        // test, so a later exact match still takes priority through same.
                        if (curitem.TopologyId == item.TopologyId && text3 == null && item.IsSelectable)
                        {
                            text3 = text;
                        }
                        if (IsSameDisplayItem(curitem, item))
                        {
                            same = true;
                            result = text;
                            break;
                        }
                    }
                    if (!same && text3 != null)
                    {
                        result = text3;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Called after a layout change so ZoomResolution does not compare the new layout with a
        /// stale baseline. It does nothing when the zoom store is null.
        /// </summary>
        private void ClearStorageZoom()
        {
            StorageRegistryKey storageRegistryKey = storagezoom;
            if (storageRegistryKey != null)
            {
                storageRegistryKey.ClearItems();
            }
        }
        /// <summary>
        /// Returns a new array in persisted order. Changing it does not alter OrderKeys.
        /// </summary>
        public virtual string[] GetAllDisplayKeys()
        {
            return OrderKeys.ToArray();
        }
        /// <summary>
        /// Returns the keys usable with the current connections, in user order, followed by "conf"
        /// and "save" when they are shown, and sets curkey to the key for the current layout. As a
        /// side effect it rewrites storagecache with adjusted copies of the ordered items. Later
        /// GetDisplayItem calls return those copies.
        /// </summary>
        public virtual string[] GetAvailableDisplayKeys(ref string curkey, [MarshalAs(UnmanagedType.U1)] bool isRecursiveAll)
        {
            DisplayItem val = null;
            DisplayItem val2 = null;
            bool flag;
            List<string> list;
            List<string> list2;
            DisplayItem currentDisplay;
            DisplayItem displayPath;
            int externalCount;
            bool internalAvailable;
            list = new List<string>();
            // Cleared first so that adjustments made for an earlier connection state do not
            // survive. Each item that needs a changed copy is written again below.
            storagecache.ClearItems();
            try
            {
                displayPath = displayDevice.GetAllDisplayPaths();
                currentDisplay = displayDevice.GetCurrentDisplay();
                // Counts available targets. Example: a laptop panel plus one HDMI monitor gives
                // internalAvailable = true and externalCount = 1.
                externalCount = 0;
                internalAvailable = false;
                for (int num = 0; num < displayPath.Count; num++)
                {
                    if (displayPath[num].IsTargetAvailable)
                    {
                        if (displayPath[num].OutputConnector != OutputTechnology.INTERNAL)
                        {
                            externalCount++;
                        }
                        else
                        {
                            internalAvailable = true;
                        }
                    }
                }
                // The old snapshot is disposed before being replaced. Cloning keeps conversionMap
                // separate from the device's path list before conversion.
                if (conversionMap != null)
                {
                    ((IDisposable)conversionMap).Dispose();
                    conversionMap = null;
                }
                conversionMap = displayPath.Clone();
                commonConConversion.Convert(GPUType.Generic, ref conversionMap);
                list2 = new List<string>();
                foreach (string current in OrderKeys)
                {
                    val = new DisplayItem();
                    storage.ReadItem(current, ref val);
                    // flag marks an item whose copy differs from the stored one. Only flagged
                    // items (and Swap12 items) are written to the cache, and unflagged ones are
                    // later served from the main store.
                    flag = false;
                    // isRecursiveAll shows and caches every item, including hidden ones. Otherwise
                    // hidden items are left out and keep their stored state.
                    if (isRecursiveAll)
                    {
                        val.IsShown = true;
                        flag = true;
                    }
                    else if (!val.IsShown)
                    {
                        continue;
                    }
                    // Without multi-monitor support, Extend and Swap12 items are cached as hidden
                    // rather than skipped. GetDisplayItem then returns the hidden copy instead of
                    // the stored one.
                    if (!IsSupportMM && (val.TopologyId == Topology.Extend || val.TopologyId == Topology.Swap12))
                    {
                        val.IsShown = false;
                        storagecache.WriteItem(val.Key, val);
                        continue;
                    }
                    // With fewer than two external targets, every selectable item loses its
                    // selectability. That removes it from GetCurrentKey's same-topology fallback
                    // while keeping its paths.
                    if (externalCount < 2)
                    {
                        if (val.IsSelectable)
                        {
                            val.IsSelectable = false;
                            flag = true;
                        }
                    }
                    else if (!internalAvailable && externalCount == 2)
                    {
                        if (val.TopologyId == Topology.Single_External)
                        {
                            if (val.IsSelectable)
                            {
                                val.Clear();
                                val.Generator = null;
                                flag = true;
                            }
                        }
                        else if (val.IsSelectable)
                        {
                            val.IsSelectable = false;
                            flag = true;
                        }
                    }
                    else if (val.IsSelectable)
                    {
                        val.Clear();
                        val.Generator = null;
                        flag = true;
                    }
                    // Items that still carry a generator are resolved into concrete paths against
                    // the converted map and the current layout. They are always cached.
                    if (val.Generator != null && val.Generator.Length > 0)
                    {
                        using (DisplayScripter displayScripter = new DisplayScripter(displayDevice, conversionMap, currentDisplay, val.Generator))
                        {
                            displayScripter.DynamicParser(ref val);
                            flag = true;
                        }
                    }
                    // Swap12 is shown only while the current layout is a two-path Extend, and is
                    // cached either way so the visibility change takes effect.
                    if (val.TopologyId == Topology.Swap12)
                    {
                        if (currentDisplay.TopologyId == Topology.Extend && currentDisplay.Count == 2)
                        {
                            val.IsShown = true;
                            flag = true;
                        }
                        else
                        {
                            val.IsShown = false;
                            flag = true;
                        }
                    }
                    else if (!flag)
                    {
                        continue;
                    }
                    storagecache.WriteItem(val.Key, val);
                }
                // The device picks the possible keys, fetching items by index through
                // GetDisplayMultiPath. This must run after the cache loop above.
                list2.AddRange(displayDevice.GetAvailableDisplays(new QueryMultiPath(GetDisplayMultiPath)));
                // The current key is chosen only among the keys the device returned.
                curkey = GetCurrentKey(list2.ToArray(), currentDisplay);
                // Iterating OrderKeys on the outside keeps the user's order. Keys returned by the
                // device but absent from OrderKeys are dropped.
                foreach (string current2 in OrderKeys)
                {
                    foreach (string current in list2)
                    {
                        if (current == current2)
                        {
                            list.Add(current);
                            break;
                        }
                    }
                }
                // The shared val2 is overwritten by each read. Each entry is appended only when
                // its own read succeeds and its IsShown is true.
                val2 = new DisplayItem();
                if (storage.ReadItem("conf", ref val2) && val2.IsShown)
                {
                    list.Add("conf");
                }
                if (storage.ReadItem("save", ref val2) && val2.IsShown)
                {
                    list.Add("save");
                }
                // If the detected key is not available, such as the "internal" default when no
                // match was found, curkey moves to the first listed key. When nothing is listed,
                // "conf" becomes both the key and the only entry.
                if (!list2.Contains(curkey))
                {
                    if (list.Count > 0)
                    {
                        curkey = list[0];
                    }
                    else
                    {
                        curkey = "conf";
                        list.Add(curkey);
                    }
                }
            }
            catch (Exception)
            {
            }
            // After an exception, the keys gathered so far are returned, and curkey may still hold
            // the caller's value.
            return list.ToArray();
        }
        public virtual string[] GetAvailableDisplayKeys(ref string curkey)
        {
            return GetAvailableDisplayKeys(ref curkey, false);
        }
        /// <summary>
        /// Stores the current layout as a new item with a fresh GUID key at the front of the order.
        /// Nothing is stored and false is returned when there are no active paths or an exception
        /// occurs. The flag bits decide whether resolution, monitor identity and favourite status
        /// are kept.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveCurrentDisplayState(string name, DisplaySaveFlag flag)
        {
            DisplayItem val;
            DisplayItem val3;
            DisplayItem val4;
            bool result;
            result = false;
            try
            {
                val = displayDevice.GetCurrentDisplay();
                if (val.Count > 0)
                {
                    Guid guid = Guid.NewGuid();
                    val.Key = guid.ToString();
                    val.Name = name;
                    bool flag2 = (flag & DisplaySaveFlag.SaveResolution) == DisplaySaveFlag.SaveResolution;
                    val.IsSourceResolution = flag2;
                    flag2 = (flag & DisplaySaveFlag.IdentifyMonitor) == DisplaySaveFlag.IdentifyMonitor;
                    val.IsTargetMonitor = flag2;
                    flag2 = (flag & DisplaySaveFlag.AddToFavorite) == DisplaySaveFlag.AddToFavorite;
                    val.IsFavorite = flag2;
                    // When the device works with generators, the map is rebuilt from a fresh
                    // snapshot so the mapping matches the current connections.
                    if (displayDevice.IsUseGenerator())
                    {
                        if (conversionMap != null)
                        {
                            val3 = conversionMap;
                            IDisposable intPtr = val3;
                            intPtr.Dispose();
                            conversionMap = null;
                        }
                        conversionMap = displayDevice.GetAllDisplayPaths().Clone();
                        commonConConversion.Convert(GPUType.Generic, ref conversionMap);
                        val4 = conversionMap;
                        commonConConversion.ConvertByMapping(ref val, val4);
                        DisplayItem expr_EC = val;
                        // The XML is generated from the paths before Clear. Reversing these two
                        // steps would produce a generator with no displays. The stored item then
                        // holds only the generator.
                        expr_EC.Generator = DisplayScripter.GenerateXML(expr_EC);
                        val.Clear();
                    }
                    storage.WriteItem(val.Key, val);
                    // The new key goes first in the order, and the order is persisted right away.
                    OrderKeys.Insert(0, val.Key);
                    storage.WriteKeys("Order", OrderKeys);
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Applies the stored item for key. It returns true without applying anything when the
        /// current layout already matches it, judged by the stored item's own flags. Any failure,
        /// including the thrown one below, returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RestoreDisplayState(string key)
        {
            DisplayItem val;
            int i;
            DisplayItem val2;
            IEnumerator<DisplayPathInfo> enumerator;
            IEnumerator<DisplayPathInfo> enumerator2;
            bool result;
            StringBuilder stringBuilder2;
            DisplayPathInfo displayPathInfo;
            DisplayPathInfo displayPathInfo2;
            result = false;
            try
            {
                val2 = GetDisplayItem(key);
                val = displayDevice.GetCurrentDisplay();
                if (IsSameDisplayItem(val, val2))
                {
                    result = true;
                }
                else
                {
                    // Records the outgoing layout, with name and flags cleared, under a key made
                    // of its connector names followed by its topology name. Paths named A and B in
                    // Extend give "ABExtend". A later layout on the same connectors overwrites it.
                    if (storageauto != null)
                    {
                        StringBuilder stringBuilder3 = new StringBuilder();
                        enumerator2 = val.GetEnumerator();
                        try
                        {
                            while (enumerator2.MoveNext())
                            {
                                displayPathInfo = enumerator2.Current;
                                stringBuilder3.Append(displayPathInfo.OutputConnectorName);
                            }
                        }
                        finally
                        {
                            if (enumerator2 != null)
                            {
                                enumerator2.Dispose();
                            }
                        }
                        stringBuilder3.Append(val.TopologyId.ToString());
                        val.Key = stringBuilder3.ToString();
                        val.Name = string.Empty;
                        val.IsSourceResolution = false;
                        val.IsTargetMonitor = false;
                        storageauto.WriteItem(val.Key, val);
                        // Only a target that stores no resolution is filled in, from the auto
                        // entry recorded for its own connectors and topology.
                        if (!val2.IsSourceResolution)
                        {
                            stringBuilder2 = new StringBuilder();
                            enumerator = val2.GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    displayPathInfo2 = enumerator.Current;
                                    stringBuilder2.Append(displayPathInfo2.OutputConnectorName);
                                }
                            }
                            finally
                            {
                                if (enumerator != null)
                                {
                                    enumerator.Dispose();
                                }
                            }
                            stringBuilder2.Append(val2.TopologyId.ToString());
                            // The read replaces val, because the current layout is no longer
                            // needed. Modes are copied path by path only when the counts match,
                            // pairing paths by index.
                            if (storageauto.ReadItem(stringBuilder2.ToString(), ref val) && val2.Count == val.Count)
                            {
                                i = 0;
                                while (i < val2.Count)
                                {
                                    val2[i].SourceMode = val[i].SourceMode.Clone();
                                    val2[i].TargetMode = val[i].TargetMode.Clone();
                                    Rational expr_1B8 = val[i].RefreshRate;
                                    val2[i].RefreshRate = expr_1B8;
                                    val2[i].Scaling = val[i].Scaling;
                                    val2[i].ScanLineOrdering = val[i].ScanLineOrdering;
                                    i++;
                                }
                                // Marking the target makes the copied modes part of what is
                                // applied.
                                val2.IsSourceResolution = true;
                            }
                        }
                    }
                    // A failed apply is turned into an exception so the catch returns false. The
                    // zoom store is then left as it was.
                    if (displayDevice.SetCurrentDisplay(val2) != DisplayErrorCode.Success)
                    {
                        throw new Exception("Fail Error");
                    }
                    ClearStorageZoom();
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Applies item, first resolving any generator against the current layout, and clears the
        /// zoom baseline on success. Exceptions count as failure.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetDisplayState(DisplayItem item)
        {
            DisplayErrorCode displayErrorCode;
            DisplayScripter displayScripter;
            DisplayScripter displayScripter2;
            displayErrorCode = DisplayErrorCode.Fail;
            try
            {
                if (item.Generator != null && item.Generator.Length > 0)
                {
                    DisplayItem displayItem = displayDevice.GetCurrentDisplay();
                    // The map is built only when missing, directly from the device snapshot, and
                    // is reused otherwise.
                    if (conversionMap == null)
                    {
                        conversionMap = displayDevice.GetAllDisplayPaths();
                        commonConConversion.Convert(GPUType.Generic, ref conversionMap);
                    }
                    // The scripter is disposed in the finally block even if parsing throws.
                    displayScripter = (displayScripter2 = new DisplayScripter(displayDevice, conversionMap, displayItem, item.Generator));
                    try
                    {
                        displayScripter2.DynamicParser(ref item);
                    }
                    finally
                    {
                        if (displayScripter != null)
                        {
                            ((IDisposable)displayScripter).Dispose();
                        }
                    }
                }
                displayErrorCode = displayDevice.SetCurrentDisplay(item);
                if (displayErrorCode == DisplayErrorCode.Success)
                {
                    ClearStorageZoom();
                }
            }
            catch (Exception)
            {
                displayErrorCode = DisplayErrorCode.Fail;
            }
            return displayErrorCode == DisplayErrorCode.Success;
        }
        /// <summary>
        /// Same apply as the single-argument overload. When isstore is set and the apply succeeds,
        /// it also saves the layout as a new item unless an equally named matching item exists. If
        /// such an item exists but is hidden, it is shown again.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetDisplayState(DisplayItem item, [MarshalAs(UnmanagedType.U1)] bool isstore, DisplaySaveFlag flag)
        {
            DisplayItem val;
            DisplayErrorCode displayErrorCode;
            DisplayScripter displayScripter;
            DisplayScripter displayScripter2;
            displayErrorCode = DisplayErrorCode.Fail;
            try
            {
                if (item.Generator != null && item.Generator.Length > 0)
                {
                    DisplayItem displayItem = displayDevice.GetCurrentDisplay();
                    if (conversionMap == null)
                    {
                        conversionMap = displayDevice.GetAllDisplayPaths();
                        commonConConversion.Convert(GPUType.Generic, ref conversionMap);
                    }
                    displayScripter = (displayScripter2 = new DisplayScripter(displayDevice, conversionMap, displayItem, item.Generator));
                    try
                    {
                        displayScripter2.DynamicParser(ref item);
                    }
                    finally
                    {
                        if (displayScripter != null)
                        {
                            ((IDisposable)displayScripter).Dispose();
                        }
                    }
                }
                displayErrorCode = displayDevice.SetCurrentDisplay(item);
                if (displayErrorCode == DisplayErrorCode.Success)
                {
                    ClearStorageZoom();
                    if (isstore)
                    {
                        // The transaction is refreshed and the layout re-read so storage happens
                        // only when the device really shows the requested layout.
                        displayDevice.RefreshTransaction();
                        val = displayDevice.GetCurrentDisplay();
                        if (IsSameDisplayItem(val, item))
                        {
                            // GetCurrentKey may return a same-topology fallback or "internal". The
                            // name-aware comparison next decides whether that key truly holds this
                            // layout.
                            string currentKey = GetCurrentKey(GetAllDisplayKeys(), val);
                            DisplayItem displayItem2 = GetDisplayItem(currentKey);
                            if (!IsSameDisplayItem(displayItem2, item, true))
                            {
                                // New entry: fresh GUID key, flag bits decoded as in
                                // SaveCurrentDisplayState, placed first and persisted.
                                Guid guid = Guid.NewGuid();
                                item.Key = guid.ToString();
                                bool flag2 = (flag & DisplaySaveFlag.SaveResolution) == DisplaySaveFlag.SaveResolution;
                                item.IsSourceResolution = flag2;
                                flag2 = (flag & DisplaySaveFlag.IdentifyMonitor) == DisplaySaveFlag.IdentifyMonitor;
                                item.IsTargetMonitor = flag2;
                                flag2 = (flag & DisplaySaveFlag.AddToFavorite) == DisplaySaveFlag.AddToFavorite;
                                item.IsFavorite = flag2;
                                if (displayDevice.IsUseGenerator())
                                {
                                    DisplayItem expr_17C = item;
                                    expr_17C.Generator = DisplayScripter.GenerateXML(expr_17C);
                                    item.Clear();
                                }
                                storage.WriteItem(item.Key, item);
                                OrderKeys.Insert(0, item.Key);
                                storage.WriteKeys("Order", OrderKeys);
                            }
                            else if (!displayItem2.IsShown)
                            {
                                displayItem2.IsShown = true;
                                storage.WriteItem(displayItem2.Key, displayItem2);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                displayErrorCode = DisplayErrorCode.Fail;
            }
            return displayErrorCode == DisplayErrorCode.Success;
        }
        /// <summary>
        /// Resolves any generator like SetDisplayState, then only asks the device to test the
        /// layout. The zoom baseline and the stores are untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetDisplayStateTest(DisplayItem item)
        {
            DisplayScripter displayScripter;
            DisplayScripter displayScripter2;
            DisplayErrorCode displayErrorCode;
            displayScripter = null;
            displayErrorCode = DisplayErrorCode.Fail;
            try
            {
                if (item.Generator != null && item.Generator.Length > 0)
                {
                    DisplayItem displayItem = displayDevice.GetCurrentDisplay();
                    if (conversionMap == null)
                    {
                        conversionMap = displayDevice.GetAllDisplayPaths();
                        commonConConversion.Convert(GPUType.Generic, ref conversionMap);
                    }
                    displayScripter2 = (displayScripter = new DisplayScripter(displayDevice, conversionMap, displayItem, item.Generator));
                    try
                    {
                        displayScripter.DynamicParser(ref item);
                    }
                    finally
                    {
                        if (displayScripter2 != null)
                        {
                            ((IDisposable)displayScripter2).Dispose();
                        }
                    }
                }
                displayErrorCode = displayDevice.SetCurrentDisplayTest(item);
            }
            catch (Exception)
            {
                displayErrorCode = DisplayErrorCode.Fail;
            }
            return displayErrorCode == DisplayErrorCode.Success;
        }
        /// <summary>
        /// Resolves any generator, then hands the item to the device's resolution setter instead of
        /// a full layout change. The zoom store is not cleared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetDisplayResolution(DisplayItem item)
        {
            DisplayScripter displayScripter;
            DisplayScripter displayScripter2;
            DisplayErrorCode displayErrorCode;
            displayScripter = null;
            displayErrorCode = DisplayErrorCode.Fail;
            try
            {
                if (item.Generator != null && item.Generator.Length > 0)
                {
                    DisplayItem displayItem = displayDevice.GetCurrentDisplay();
                    if (conversionMap == null)
                    {
                        conversionMap = displayDevice.GetAllDisplayPaths();
                        commonConConversion.Convert(GPUType.Generic, ref conversionMap);
                    }
                    displayScripter2 = (displayScripter = new DisplayScripter(displayDevice, conversionMap, displayItem, item.Generator));
                    try
                    {
                        displayScripter.DynamicParser(ref item);
                    }
                    finally
                    {
                        if (displayScripter2 != null)
                        {
                            ((IDisposable)displayScripter2).Dispose();
                        }
                    }
                }
                displayErrorCode = displayDevice.SetResolution(item);
            }
            catch (Exception)
            {
                displayErrorCode = DisplayErrorCode.Fail;
            }
            return displayErrorCode == DisplayErrorCode.Success;
        }
        /// <summary>
        /// Describes the current layout as generator XML with IsSourceResolution set first. There
        /// is no catch here, so device exceptions reach the caller.
        /// </summary>
        public virtual string[] GetXMLByCurrentDisplayState()
        {
            DisplayItem val;
            val = displayDevice.GetCurrentDisplay();
            val.IsSourceResolution = true;
            val.Generator = DisplayScripter.GenerateXML(val);
            return val.Generator;
        }
        /// <summary>
        /// Only keys in OrderKeys can be renamed, so "conf", "save" and unknown keys return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RenameDisplayItem(string key, string name)
        {
            if (!OrderKeys.Contains(key))
            {
                return false;
            }
            return storage.RenameItem(key, name);
        }
        /// <summary>
        /// Removes the key from both stores and every occurrence from the order, then persists the
        /// order even if nothing was removed.
        /// </summary>
        public virtual void DeleteDisplayItem(string key)
        {
            storage.DeleteItem(key);
            storagecache.DeleteItem(key);
            // Walking backwards keeps RemoveAt from shifting entries not yet visited. In [a, x,
            // x], removing x checks index 2 and then index 1, and both go.
            int num = OrderKeys.Count - 1;
            if (num >= 0)
            {
                do
                {
                    if (OrderKeys[num] == key)
                    {
                        OrderKeys.RemoveAt(num);
                    }
                    num--;
                }
                while (num >= 0);
            }
            storage.WriteKeys("Order", OrderKeys);
        }
        /// <summary>
        /// Converted list of all paths. Null is returned if the device or conversion throws.
        /// </summary>
        public virtual DisplayItem GetDisplayAllPathInfos()
        {
            DisplayItem result;
            result = null;
            try
            {
                result = displayDevice.GetAllDisplayPaths();
                commonConConversion.Convert(GPUType.Generic, ref result);
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Returns the current layout extended with every available target that is not active, each
        /// set to its preferred mode. The result is converted and sorted by the device's indexing
        /// comparer. After an exception, the partly built result, or null, is returned.
        /// </summary>
        public virtual DisplayItem GetAvailableDisplays()
        {
            bool found;
            DisplayPathInfo disPath;
            IEnumerator<DisplayPathInfo> enumerator;
            IEnumerator<DisplayPathInfo> enumerator2;
            DisplayItem result = null;
            try
            {
                result = displayDevice.GetCurrentDisplay();
                DisplayItem val = GetDisplayAllPathInfos();
                enumerator2 = val.GetEnumerator();
                try
                {
                    while (enumerator2.MoveNext())
                    {
                        disPath = enumerator2.Current;
                        if (!disPath.IsTargetAvailable)
                        {
                            continue;
                        }
                        found = false;
                        enumerator = result.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                DisplayPathInfo shownPath = enumerator.Current;
                                // An active path counts as the same target when both adapter
                                // device path and target ID agree.
                                if (shownPath.AdapterDevicePath == disPath.AdapterDevicePath && shownPath.TargetID == disPath.TargetID)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                enumerator.Dispose();
                            }
                        }
                        if (found)
                        {
                            continue;
                        }
                        // An inactive target gets its preferred mode, with the source sized to
                        // match. A 1920x1080 preferred mode gives a 1920x1080 source at 32bpp.
                        TargetModeInfo preferredMode = displayDevice.GetPreferredMode(disPath);
                        disPath.TargetMode = preferredMode;
                        disPath.SourceMode.Width = preferredMode.ActiveSize.X;
                        disPath.SourceMode.Height = disPath.TargetMode.ActiveSize.Y;
                        disPath.SourceMode.PixelFormat = ColorFormat._32bpp;
                        result.Add(disPath);
                    }
                }
                finally
                {
                    if (enumerator2 != null)
                    {
                        enumerator2.Dispose();
                    }
                }
                commonConConversion.ConvertByMapping(ref result, val);
                result.Sort(displayDevice.GetComparerForIndexing());
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Current layout converted by mapping against the full path list. Null is returned on
        /// failure.
        /// </summary>
        public virtual DisplayItem GetCurrentDisplayState()
        {
            DisplayItem result;
            result = null;
            try
            {
                result = displayDevice.GetCurrentDisplay();
                DisplayItem val = GetDisplayAllPathInfos();
                commonConConversion.ConvertByMapping(ref result, val);
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Out-of-range indexes give a new empty item, never null.
        /// </summary>
        public virtual DisplayItem GetDisplayItem(int i)
        {
            DisplayItem result;
            if (0 <= i && i < OrderKeys.Count)
            {
                result = GetDisplayItem(OrderKeys[i]);
            }
            else
            {
                result = new DisplayItem();
            }
            return result;
        }
        /// <summary>
        /// The cache copy from GetAvailableDisplayKeys wins over the stored item. An unknown key
        /// yields an empty item that is still converted.
        /// </summary>
        public virtual DisplayItem GetDisplayItem(string key)
        {
            DisplayItem val;
            val = null;
            val = new DisplayItem();
            if (!storagecache.ReadItem(key, ref val))
            {
                storage.ReadItem(key, ref val);
            }
            commonConConversion.ConvertByMapping(ref val, conversionMap);
            return val;
        }
        public virtual DisplayItem GetDisplayItemInfo(int i)
        {
            DisplayItem result;
            if (0 <= i && i < OrderKeys.Count)
            {
                result = GetDisplayItemInfo(OrderKeys[i]);
            }
            else
            {
                result = new DisplayItem();
            }
            return result;
        }
        /// <summary>
        /// Reads only the main store, so cache adjustments are ignored. A generator is resolved
        /// without reference to the live layout.
        /// </summary>
        public virtual DisplayItem GetDisplayItemInfo(string key)
        {
            DisplayItem val;
            val = null;
            val = new DisplayItem();
            storage.ReadItem(key, ref val);
            if (val.Generator != null && val.Generator.Length > 0)
            {
                DisplayScripter.StaticParser(ref val);
            }
            commonConConversion.ConvertByMapping(ref val, conversionMap);
            return val;
        }
        /// <summary>
        /// Swaps two keys in the order and persists it. Example: [a, b, c] with a and c gives [c,
        /// b, a]. Swapping a key with itself rewrites the same order and returns true. If either
        /// key is absent, the order is unchanged and false is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SwapOrderOfKeys(string key1, string key2)
        {
            int num5;
            int num3;
            int num4;
            num3 = -1;
            num4 = -1;
            num5 = 0;
            while (num5 < OrderKeys.Count)
            {
                num3 = ((!(OrderKeys[num5] == key1)) ? num3 : num5);
                num4 = ((!(OrderKeys[num5] == key2)) ? num4 : num5);
                if (num3 >= 0 && num4 >= 0)
                {
                    break;
                }
                num5++;
            }
            if (num3 >= 0 && num4 >= 0)
            {
                OrderKeys[num3] = key2;
                OrderKeys[num4] = key1;
                storage.WriteKeys("Order", OrderKeys);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves key to just before beforekey, or to the end when beforekey is null or absent.
        /// Example: [a, b, c, d] moving d before b removes d and inserts it at 1, giving [a, d, b,
        /// c]. It fails when key is null, equals beforekey or is absent.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveOrderBeforeOfKey(string key, string beforekey)
        {
            int num3;
            int num4;
            if (key != null && key != beforekey)
            {
                bool removed = false;
                num4 = 0;
                while (num4 < OrderKeys.Count)
                {
                    if (OrderKeys[num4] == key)
                    {
                        OrderKeys.RemoveAt(num4);
                        removed = true;
                        break;
                    }
                    num4++;
                }
                if (!removed)
                {
                    return false;
                }
                if (beforekey == null)
                {
                    OrderKeys.Add(key);
                }
                else
                {
                    bool inserted = false;
                    num3 = 0;
                    // beforekey is searched after the removal, so its index already reflects the
                    // shifted list.
                    while (num3 < OrderKeys.Count)
                    {
                        if (OrderKeys[num3] == beforekey)
                        {
                            OrderKeys.Insert(num3, key);
                            inserted = true;
                            break;
                        }
                        num3++;
                    }
                    if (!inserted)
                    {
                        OrderKeys.Add(key);
                    }
                }
                storage.WriteKeys("Order", OrderKeys);
                return true;
            }
            return false;
        }
        /// <summary>
        /// index names the key to land before, taken before removal. Example: [a, b, c, d] with
        /// MoveOrder(a, 2) targets c and gives [b, a, c, d]. Index Count or higher returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveOrder(string key, int index)
        {
            if (index >= OrderKeys.Count)
            {
                return false;
            }
            return MoveOrderBeforeOfKey(key, OrderKeys[index]);
        }
        /// <summary>
        /// Sets the stored IsShown of key and writes the item back. An unknown key changes nothing,
        /// and the temporary item is disposed either way.
        /// </summary>
        public virtual void SetDisplayItemShow(string key, [MarshalAs(UnmanagedType.U1)] bool isshow)
        {
            DisplayItem val;
            val = new DisplayItem();
            try
            {
                DisplayItem val3 = val;
                if (storage.ReadItem(key, ref val3))
                {
                    val.IsShown = isshow;
                    storage.WriteItem(key, val);
                }
            }
            finally
            {
                ((IDisposable)val).Dispose();
            }
        }
        public virtual int GetUsableNumOfConnectorsInExtend()
        {
            return displayDevice.GetSupportedMultiMonitorsCount();
        }
        public virtual int GetUsableNumOfConnectorsInClone()
        {
            return displayDevice.GetSupportedCloneMonitorsCount();
        }
        /// <summary>
        /// Clears adjusted copies and rebuilds the presets. User-saved keys stay in the order
        /// because only preset keys are deleted and re-added.
        /// </summary>
        public virtual void RestoreDefault()
        {
            storagecache.ClearItems();
            MakeGeneralMapping();
        }
        /// <summary>
        /// Falls back to a single display on the first available target of the preferred connector
        /// family. Panel connectors come first, then DisplayPort, DVI, HD15 and HDMI. Nothing
        /// happens when no path or no such target exists, and device exceptions reach the caller.
        /// </summary>
        public virtual void SetCurrentForPanic()
        {
            DisplayItem val;
            val = null;
            int internalIndex = -1;
            int rgbIndex = -1;
            int displayPortIndex = -1;
            int dviIndex = -1;
            int hdmiIndex = -1;
            int num;
            DisplayItem val2;
            val2 = displayDevice.GetAllDisplayPaths();
            if (val2.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < val2.Count; i++)
            {
                DisplayPathInfo pathInfo = val2[i];
                if (!pathInfo.IsTargetAvailable)
                {
                    continue;
                }
                // Each family remembers only its first available index in path order.
                switch (pathInfo.GetOutputConnector())
                {
                    case OutputTechnology.INTERNAL:
                    case OutputTechnology.LVDS:
                        if (internalIndex < 0)
                        {
                            internalIndex = i;
                        }
                        break;
                    case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    case OutputTechnology.DISPLAYPORT_EMBEDDED:
                        if (displayPortIndex < 0)
                        {
                            displayPortIndex = i;
                        }
                        break;
                    case OutputTechnology.DVI:
                        if (dviIndex < 0)
                        {
                            dviIndex = i;
                        }
                        break;
                    case OutputTechnology.HD15:
                        if (rgbIndex < 0)
                        {
                            rgbIndex = i;
                        }
                        break;
                    case OutputTechnology.HDMI:
                        if (hdmiIndex < 0)
                        {
                            hdmiIndex = i;
                        }
                        break;
                }
            }
            if (internalIndex >= 0)
            {
                num = internalIndex;
            }
            else if (displayPortIndex >= 0)
            {
                num = displayPortIndex;
            }
            else if (dviIndex >= 0)
            {
                num = dviIndex;
            }
            else if (rgbIndex >= 0)
            {
                num = rgbIndex;
            }
            else if (hdmiIndex >= 0)
            {
                num = hdmiIndex;
            }
            else
            {
                return;
            }
            if (num >= 0)
            {
                val = new DisplayItem
                {
                    Key = "Panic",
                    Name = "",
                    IsSourceResolution = false,
                    IsTargetMonitor = false,
                    IsSticky = false
                };
                // A clone of the chosen path, forced to source 0, forms a one-path item whose
                // topology is then computed from its contents.
                DisplayPathInfo displayPathInfo = val2[num].Clone();
                displayPathInfo.SourceID = 0u;
                val.Add(displayPathInfo);
                DisplayItem.CalculateTopologyId(ref val);
                if (displayDevice.SetCurrentDisplay(val) == DisplayErrorCode.Success)
                {
                    StorageRegistryKey storageRegistryKey = storagezoom;
                    if (storageRegistryKey != null)
                    {
                        storageRegistryKey.ClearItems();
                    }
                }
            }
        }
        /// <summary>
        /// Drops the in-memory order and reloads it from the store, so changes made through another
        /// instance become visible.
        /// </summary>
        public virtual void SyncDatabase()
        {
            OrderKeys.Clear();
            storage.ReadKeys("Order", ref OrderKeys);
        }
        /// <summary>
        /// Steps the primary display to the next smaller resolution in a candidate list, wrapping
        /// to the largest. It returns true without changes when there is no active path or no other
        /// size to move to. A failed apply tries the following candidates, and exceptions give
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ZoomResolution()
        {
            DisplayItem val;
            TargetModeInfo preferredMode;
            int primaryIndex;
            int index;
            List<Region2D> list;
            bool isLandscape;
            DisplayPathInfo displayPathInfo;
            Dictionary<Region2D, Rational> dictionary;
            Region2D region2D;
            Rational r;
            DisplayItem storedItem = null;
            Region2D currentSize;
            double ratio;
            double roundedRatio;
            uint width;
            uint height;
            int tries;
            bool result = false;
            try
            {
                val = displayDevice.GetCurrentDisplay();
                if (val.Count <= 0)
                    return true;
                primaryIndex = 0;
                // The primary is the first path positioned at (0,0). If none is, index 0 is used.
                for (int num = 0; num < val.Count; num++)
                {
                    if (val[num].SourceMode.Position.X == 0 && val[num].SourceMode.Position.Y == 0)
                    {
                        primaryIndex = num;
                        break;
                    }
                }
                preferredMode = displayDevice.GetPreferredMode(val[primaryIndex]);
                // A preferred mode with a zero side is replaced by 1024x768 at 60 Hz so the ratios
                // below never divide by zero.
                if (preferredMode.ActiveSize.X == 0u || preferredMode.ActiveSize.Y == 0u)
                {
                    preferredMode.ActiveSize = new Region2D(1024u, 768u);
                    preferredMode.vSyncFreq = new Rational(60u, 1u);
                }
                isLandscape = preferredMode.ActiveSize.X >= preferredMode.ActiveSize.Y;
                region2D = preferredMode.ActiveSize;
                r = preferredMode.vSyncFreq;
                val.IsSourceResolution = false;
                val.IsTargetMonitor = false;
                // For external or cloned primaries, the largest candidate comes from the zoom
                // store's "Current" entry. It is reset to the current layout when missing, when
                // the arrangement changed, or when the current size is not smaller in either
                // dimension, so a zoomed-out layout can return to its earlier size.
                if (val[primaryIndex].OutputConnector != OutputTechnology.INTERNAL || val.TopologyId == Topology.Clone)
                {
                    storedItem = new DisplayItem();
                    if (!storagezoom.ReadItem("Current", ref storedItem))
                    {
                        storagezoom.WriteItem("Current", val);
                        region2D = new Region2D(val[primaryIndex].SourceMode.Width, val[primaryIndex].SourceMode.Height);
                        r = val[primaryIndex].RefreshRate;
                    }
                    else if (IsSameDisplayItem(storedItem, val))
                    {
                        region2D = new Region2D(storedItem[primaryIndex].SourceMode.Width, storedItem[primaryIndex].SourceMode.Height);
                        r = storedItem[primaryIndex].RefreshRate;
                        if (region2D.X <= val[primaryIndex].SourceMode.Width && region2D.Y <= val[primaryIndex].SourceMode.Height)
                        {
                            storagezoom.WriteItem("Current", val);
                            region2D = new Region2D(val[primaryIndex].SourceMode.Width, val[primaryIndex].SourceMode.Height);
                            r = val[primaryIndex].RefreshRate;
                        }
                    }
                    else
                    {
                        storagezoom.WriteItem("Current", val);
                        region2D = new Region2D(val[primaryIndex].SourceMode.Width, val[primaryIndex].SourceMode.Height);
                        r = val[primaryIndex].RefreshRate;
                    }
                }
                currentSize = new Region2D(val[primaryIndex].SourceMode.Width, val[primaryIndex].SourceMode.Height);
                list = new List<Region2D>();
                dictionary = new Dictionary<Region2D, Rational>();
                list.Add(region2D);
                dictionary.Add(region2D, r);
                // The internal panel outside clone mode gets extra sizes with the preferred aspect
                // ratio. ratio is short side over long side.
                if (val[primaryIndex].OutputConnector == OutputTechnology.INTERNAL && val.TopologyId != Topology.Clone)
                {
                    if (isLandscape)
                    {
                        ratio = (double)preferredMode.ActiveSize.Y / (double)preferredMode.ActiveSize.X;
                    }
                    else
                    {
                        ratio = (double)preferredMode.ActiveSize.X / (double)preferredMode.ActiveSize.Y;
                    }
                    // Example: a 2560x1600 panel gives ratio 0.625 and height round(1200) = 1200,
                    // so 1920x1200 is added. A portrait panel swaps the two values.
                    bool tooLarge = isLandscape ? (preferredMode.ActiveSize.X > 1920u) : (preferredMode.ActiveSize.Y > 1920u);
                    if (tooLarge)
                    {
                        width = 1920u;
                        height = (uint)Math.Round(ratio * 1920.0, 0, MidpointRounding.AwayFromZero);
                        if (!isLandscape)
                        {
                            width = height;
                            height = 1920u;
                        }
                        if (Module1.TryAddRegion(new Region2D(width, height), preferredMode.ActiveSize, ref list))
                        {
                            dictionary.Add(new Region2D(width, height), preferredMode.vSyncFreq);
                        }
                    }
                    // Example: 1920x1080 gives 0.5625, which rounds to 0.56, so 1366x768 is tried.
                    // 1280x800 panels with ratio 0.625 round to 0.63 and try 1280x800.
                    roundedRatio = Math.Round(ratio, 2, MidpointRounding.AwayFromZero);
                    if (0.56 <= roundedRatio && roundedRatio <= 0.57)
                    {
                        width = isLandscape ? 1366u : 768u;
                        height = isLandscape ? 768u : 1366u;
                        if (Module1.TryAddRegion(new Region2D(width, height), preferredMode.ActiveSize, ref list))
                        {
                            dictionary.Add(new Region2D(width, height), preferredMode.vSyncFreq);
                        }
                    }
                    else if (0.62 <= roundedRatio && roundedRatio <= 0.63)
                    {
                        width = isLandscape ? 1280u : 800u;
                        height = isLandscape ? 800u : 1280u;
                        if (Module1.TryAddRegion(new Region2D(width, height), preferredMode.ActiveSize, ref list))
                        {
                            dictionary.Add(new Region2D(width, height), preferredMode.vSyncFreq);
                        }
                    }
                }
                // 1024x768, or 768x1024 in portrait, is always offered. A size enters the
                // dictionary only when TryAddRegion reports that it was added.
                width = isLandscape ? 1024u : 768u;
                height = isLandscape ? 768u : 1024u;
                if (Module1.TryAddRegion(new Region2D(width, height), preferredMode.ActiveSize, ref list))
                {
                    dictionary.Add(new Region2D(width, height), preferredMode.vSyncFreq);
                }
                if (list.Count <= 0)
                {
                    return true;
                }
                // Sort followed by Reverse runs the candidates from the top of Region2D's ordering
                // down.
                list.Sort();
                list.Reverse();
                index = 0;
                // The next candidate after the current size is chosen. Example: [1920x1080,
                // 1366x768, 1024x768] at 1366x768 picks 1024x768, and at 1024x768 the index
                // becomes 3 and wraps to 0.
                for (int num = 0; num < list.Count; num++)
                {
                    if (Region2D.op_Equality(list[num], currentSize))
                    {
                        index = num + 1;
                        break;
                    }
                }
                index = (index < list.Count) ? index : 0;
                // When the chosen size is already current, nothing is applied. This happens when
                // the current size is the only candidate.
                if (Region2D.op_Equality(currentSize, list[index]))
                {
                    return true;
                }
                // Each failure moves on, wrapping, for at most list.Count attempts in total.
                tries = 0;
                while (true)
                {
                    displayPathInfo = val[primaryIndex];
                    displayPathInfo.Scaling = ScalingType.Preferred;
                    // After XP, the internal panel at a non-native size is stretched. Otherwise
                    // preferred scaling is used.
                    if (WorkAroundFramework.GetNowOS() > OSType.XP && val[primaryIndex].OutputConnector == OutputTechnology.INTERNAL && Region2D.op_Inequality(list[index], preferredMode.ActiveSize))
                    {
                        displayPathInfo.Scaling = ScalingType.Stretched;
                    }
                    displayPathInfo.SourceMode.Width = list[index].X;
                    displayPathInfo.SourceMode.Height = list[index].Y;
                    displayPathInfo.RefreshRate = dictionary[list[index]];
                    val.IsSourceResolution = true;
                    // The edited path is stored back into val with SetAt before the resolution is
                    // applied.
                    val.SetAt(primaryIndex, displayPathInfo);
                    result = displayDevice.SetPrimaryResolution(val) == DisplayErrorCode.Success;
                    if (result)
                    {
                        break;
                    }
                    tries++;
                    if (tries >= list.Count)
                    {
                        break;
                    }
                    index++;
                    index = (index < list.Count) ? index : 0;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// True only when the "save" entry exists and is marked shown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetFavoriteItem()
        {
            DisplayItem val;
            val = null;
            val = new DisplayItem();
            if (storage.ReadItem("save", ref val) && val.IsShown == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows or hides the "save" entry. Showing creates it with default favourite settings when
        /// it is missing.
        /// </summary>
        public virtual void SetFavoriteItem([MarshalAs(UnmanagedType.U1)] bool isShow)
        {
            DisplayItem val2;
            val2 = new DisplayItem();
            bool flag;
            flag = storage.ReadItem("save", ref val2);
            if (isShow)
            {
                if (!flag)
                {
                    val2.Key = "save";
                    val2.Name = "";
                    val2.IsSourceResolution = false;
                    val2.IsTargetMonitor = false;
                    val2.IsSticky = true;
                    val2.IsShown = true;
                    val2.IsFavorite = true;
                    val2.TopologyId = Topology.AddFavorite;
                }
                val2.IsShown = true;
            }
            else
            {
                val2.IsShown = false;
            }
            storage.WriteItem(val2.Key, val2);
        }
        public IComparer<DisplayPathInfo> GetDisplayPathInfoComparerForClone()
        {
            return displayDevice.GetComparerForClone();
        }
        /// <summary>
        /// Passes the mode to the device. It returns false when there is no device or the device
        /// reports anything but success.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetTransaction(TransactionMode mode)
        {
            IDisplayDevice expr_07 = displayDevice;
            if (expr_07 != null && expr_07.SetTransaction(mode) == DisplayErrorCode.Success)
            {
                return true;
            }
            return false;
        }
        public virtual GPUType GetUsedGPUType()
        {
            return displayDevice.GetUsedGPUType();
        }
        /// <summary>
        /// Monitor info persistence is delegated to the main store, keyed by the given path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveDisplahPathInfo(DisplayPathInfo path)
        {
            return storage.WriteMonitorInfo(path);
        }

        public virtual DisplayPathInfo LoadDisplayPathInfo(DisplayPathInfo path)
        {
            return storage.ReadMonitorInfo(path);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSavedDisplayPathInfo(DisplayPathInfo path)
        {
            return storage.IsExistMonitorInfo(path);
        }
        public virtual TargetModeInfo GetPreferredMode(DisplayPathInfo path)
        {
            return displayDevice.GetPreferredMode(path);
        }
        /// <summary>
        /// Standard dispose pattern. Cleanup runs only on an explicit dispose, not from a
        /// finalizer.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                dco();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed after cleanup has run.
            GC.SuppressFinalize(this);
        }
    }
}

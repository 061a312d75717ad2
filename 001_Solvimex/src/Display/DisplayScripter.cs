/*
 * Turns an XML display script into lists of display paths and writes such scripts back. A script
 * has a Generator root with a Displays element of Display entries and a Setter element of three
 * flags. DynamicParser matches each Display to a live target from allpaths through genMonitor,
 * CheckAndGetDevice and devChekcer. It fills a clone of that target from the entry and appends it
 * to paths, which later lookups check for duplicates before the list is stored in items.
 * StaticParser rebuilds items from the script text alone, with no target lookup, and GenerateXML
 * writes items in the form both parsers read.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;

using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

namespace Solvimex.Display
{
    class DisplayScripter : IDisposable
    {
        /// <summary>
        /// Live device interface, used for each target's preferred mode and, once in the
        /// constructor, for the supported monitor count.
        /// </summary>
        private IDisplayDevice displayDevice;

        /// <summary>
        /// Script lines, joined with no separator before parsing; the lines GenerateXML returns
        /// each end in a newline, so joining them gives its text back.
        /// </summary>
        private string[] scriptString;

        /// <summary>
        /// Source ID of the last entry that opened a new source. It starts at -1, so a first
        /// Display with no source attribute gets ID 0, the next 1, and so on; an explicit source
        /// equal to this value shares that source.
        /// </summary>
        private int local_sourceID;

        /// <summary>
        /// Counts every Display element with attributes, even one for which no target is found;
        /// DynamicParser hides the result when this differs from paths.Count or exceeds
        /// max_mon_count.
        /// </summary>
        private int mon_count;
        /// <summary>
        /// Default left and top for the next entry that opens a new source; calcMonitorGeometry
        /// moves them so entries without left/top are placed side by side.
        /// </summary>
        private int geo_x;
        private int geo_y;

        /// <summary>
        /// Supported monitor count from the device, read once when the scripter is built.
        /// </summary>
        private int max_mon_count;

        /// <summary>
        /// Every candidate target path; the IDs returned by CheckAndGetDevice and DC_GetPrimary are
        /// indexes into it.
        /// </summary>
        private DisplayItem allpaths;

        /// <summary>
        /// The current configuration, read for PRIMARY selection and for WHEN topology conditions.
        /// </summary>
        private DisplayItem curpaths;

        /// <summary>
        /// Entries built so far, in script order. CheckAndGetDevice refuses targets already in it,
        /// and genMonitor copies the last one's source mode when an entry shares its source.
        /// </summary>
        private List<DisplayPathInfo> paths;

        /// <summary>
        /// Handles one Display subtree: finds a target for its device expression, clones it,
        /// overrides mode, rotation, color, scaling and monitor IDs from the attributes, and
        /// appends the clone to paths either on the previous entry's source or on a new one.
        /// </summary>
        private void genMonitor(XmlReader reader)
        {
            int sourceID;

            int devid = -1;

            bool found = false;
            // Advances to the first Display element with attributes; a subtree without one returns
            // here and is not counted.
            while (reader.Read())
            {
                if (reader.Name == "Display" && reader.HasAttributes)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return;
            }

            // Counted before any target lookup, so a Display whose device finds no target still
            // raises mon_count and later makes DynamicParser set IsShown to false.
            mon_count++;

            /* デバイス */
            string attr = null;
            if (reader.MoveToAttribute("device"))
            {
                attr = reader.GetAttribute("device");
            }
            if (attr == null)
            {
                attr = "ANY";
            }
            // The device attribute, ANY when absent, is upper-cased and split by commas into
            // alternatives tried from left to right; the first one that yields a target wins. For
            // example "hdmi1,dvi" tries HDMI1, then DVI only if HDMI1 gave nothing.
            attr = attr.ToUpper();
            string[] devices = attr.Split(',');
            string[] parseDev = new string[2];
            for (int i = 0; i < devices.Length; ++i)
            {
                string dev = devices[i];
                // A "?:A:B" alternative tries A and falls back to B only when A found no target;
                // parts after B are ignored.
                if (dev.StartsWith("?:"))
                {
                    parseDev = dev.Split(':');
                    if ((parseDev.Length > 0) && (parseDev[0] == "?") && (parseDev.Length > 1))
                    {
                        devid = CheckAndGetDevice(parseDev[1]);
                        if (devid < 0 && parseDev.Length > 2)
                        {
                            devid = CheckAndGetDevice(parseDev[2]);
                        }
                    }
                }
                else
                {
                    devid = CheckAndGetDevice(dev);
                }

                if (devid >= 0)
                {
                    break;
                }
            }

            // With no target the Display is counted but adds nothing to paths.
            if (devid < 0)
            {
                return;
            }

            // The entry is a copy of the target, changed and then added to paths; allpaths stays as it was.
            DisplayPathInfo dp = allpaths[devid].Clone();

            /* マスターの最大モードを取得 */
            TargetModeInfo mode = displayDevice.GetPreferredMode(allpaths[devid]);
            dp.TargetMode = mode;
            // The refresh rate is taken from the preferred mode before any freq attribute is read.
            // A later freq or freqn/freqd changes both TargetMode.vSyncFreq and RefreshRate.
            Rational vsync = dp.TargetMode.vSyncFreq;
            dp.RefreshRate = vsync;

            /* デフォ */
            uint resix = dp.TargetMode.ActiveSize.X;
            uint resiy = dp.TargetMode.ActiveSize.Y;
            uint x = (uint)geo_x;
            uint y = (uint)geo_y;
            uint gridx = 0;
            uint gridy = 0;

            if (reader.MoveToAttribute("width"))
            {
                // Values go through int first, so a negative value such as "-1920" wraps to a
                // large uint here and comes back as -1920 when cast to int for PointL.
                resix = (uint)int.Parse(reader.GetAttribute("width"));
            }

            if (reader.MoveToAttribute("height"))
            {
                resiy = (uint)int.Parse(reader.GetAttribute("height"));
            }

            if (reader.MoveToAttribute("left"))
            {
                x = (uint)int.Parse(reader.GetAttribute("left"));
            }

            if (reader.MoveToAttribute("top"))
            {
                y = (uint)int.Parse(reader.GetAttribute("top"));
            }

            if (reader.MoveToAttribute("gridx"))
            {
                gridx = (uint)int.Parse(reader.GetAttribute("gridx"));
            }

            if (reader.MoveToAttribute("gridy"))
            {
                gridy = (uint)int.Parse(reader.GetAttribute("gridy"));
            }

            if (reader.MoveToAttribute("freq"))
            {
                TargetModeInfo m = dp.TargetMode;
                // Parsed with the invariant culture, so "59.94" reads the same under any locale.
                Rational r = new Rational(double.Parse(reader.GetAttribute("freq"), CultureInfo.InvariantCulture));
                m.vSyncFreq = r;
                dp.TargetMode = m;
                dp.RefreshRate = r;
            }

            // Needs both freqd and freqn, read as hex, and runs after freq, so it overrides it.
            // For example freqn="3C" with freqd="1" gives 60/1, the form GenerateXML writes.
            if (reader.MoveToAttribute("freqd") && reader.MoveToAttribute("freqn"))
            {
                TargetModeInfo m = dp.TargetMode;
                Rational r = new Rational((uint)int.Parse(reader.GetAttribute("freqn"), NumberStyles.HexNumber), (uint)int.Parse(reader.GetAttribute("freqd"), NumberStyles.HexNumber));
                m.vSyncFreq = r;
                dp.TargetMode = m;
                dp.RefreshRate = r;
            }

            if (reader.MoveToAttribute("rot"))
            {
                int rot = int.Parse(reader.GetAttribute("rot"));
                // Values other than 90, 180 and 270 give Rotate0; without a rot attribute the
                // rotation cloned from the target stays.
                switch (rot)
                {
                    case 90:
                        dp.Rotation = Rotation.Rotate90;
                        break;
                    case 180:
                        dp.Rotation = Rotation.Rotate180;
                        break;
                    case 270:
                        dp.Rotation = Rotation.Rotate270;
                        break;
                    default:
                        dp.Rotation = Rotation.Rotate0;
                        break;
                }
            }

            // An explicit source wins; otherwise the ID is one above local_sourceID, which opens a
            // new source.
            sourceID = local_sourceID;
            if (reader.MoveToAttribute("source"))
            {
                sourceID = int.Parse(reader.GetAttribute("source"));
            }
            else
            {
                sourceID++;
            }
            // Only 8, 16 and 24 have their own formats; 32 and any other value give 32 bpp.
            ColorFormat colorMode = ColorFormat._32bpp;
            if (reader.MoveToAttribute("color"))
            {
                int color = int.Parse(reader.GetAttribute("color"));
                switch (color)
                {
                    case 8:
                        colorMode = ColorFormat._8bpp;
                        break;
                    case 16:
                        colorMode = ColorFormat._16bpp;
                        break;
                    case 24:
                        colorMode = ColorFormat._24bpp;
                        break;
                    case 32:
                    default:
                        colorMode = ColorFormat._32bpp;
                        break;
                }
            }
            if (reader.MoveToAttribute("scale"))
            {
                // Scale names are compared case-sensitively, unlike the device; an unknown name
                // leaves the cloned Scaling. "AspectRatioCenterd" maps to AspectRatioCenterdMax,
                // the name GenerateXML writes for it.
                if (reader.GetAttribute("scale") == "AspectRatioCenterd")
                {
                    dp.Scaling = ScalingType.AspectRatioCenterdMax;
                }
                else if (reader.GetAttribute("scale") == "Centered")
                {
                    dp.Scaling = ScalingType.Centered;
                }
                else if (reader.GetAttribute("scale") == "Custom")
                {
                    dp.Scaling = ScalingType.Custom;
                }
                else if (reader.GetAttribute("scale") == "Identity")
                {
                    dp.Scaling = ScalingType.Identity;
                }
                else if (reader.GetAttribute("scale") == "Preferred")
                {
                    dp.Scaling = ScalingType.Preferred;
                }
                else if (reader.GetAttribute("scale") == "Stretched")
                {
                    dp.Scaling = ScalingType.Stretched;
                }
            }
            /* デバイス情報の取得 */
            uint EDIDmID = 0x0000;
            uint EDIDpID = 0x0000;
            string maName = string.Empty;
            // EDID IDs are hex and default to 0; with the monitor name they replace the
            // TargetDevice cloned from the target, keeping only its connector.
            if (reader.MoveToAttribute("edidm"))
            {
                EDIDmID = (uint)int.Parse(reader.GetAttribute("edidm"), NumberStyles.HexNumber);
            }
            if (reader.MoveToAttribute("edidp"))
            {
                EDIDpID = (uint)int.Parse(reader.GetAttribute("edidp"), NumberStyles.HexNumber);
            }
            if (reader.MoveToAttribute("monitor"))
            {
                maName = reader.GetAttribute("monitor");
            }
            TargetDeviceName dn = new TargetDeviceName(dp.OutputConnector, EDIDmID, EDIDpID, maName, string.Empty);
            dp.TargetDevice = dn;

            // Sharing is decided only against local_sourceID, the last source opened, so an entry
            // can share only with the one before it. With sources 0, 1, 0 in that order, the third
            // entry opens a second source 0 with its own mode. A shared entry copies the previous
            // source mode and takes only its grid from the script; width, height, left, top and
            // color are ignored.
            if (sourceID == local_sourceID && paths.Count > 0)
            {
                /* ソースIDが同じなら同じソースで描画されていることになる */
                DisplayPathInfo dpp = paths[paths.Count - 1];
                dp.SourceMode = dpp.SourceMode.Clone();
                dp.SourceMode.Grid = new PointL((int)gridx, (int)gridy);
                dp.SourceID = (uint)sourceID;
                paths.Add(dp);
            }
            else
            {
                // A new source uses the entry's size, color, position and grid, becomes
                // local_sourceID and moves the default position for later entries.
                SourceModeInfo smode = new SourceModeInfo(resix, resiy, colorMode, new PointL((int)x, (int)y), new PointL((int)gridx, (int)gridy));
                dp.SourceMode = smode;
                dp.SourceID = (uint)sourceID;
                local_sourceID = sourceID;
                paths.Add(dp);
                calcMonitorGeometry();
            }
        }

        /// <summary>
        /// geo_x becomes the largest right edge (X plus width) over all paths and geo_y the
        /// smallest top; geo_x only grows and geo_y only shrinks. Example: sources at (0,0) width
        /// 1920 and (1920,-200) width 1280 give geo_x 3200 and geo_y -200. Height and rotation are
        /// not considered.
        /// </summary>
        private void calcMonitorGeometry()
        {
            int tmpx = geo_x;
            int tmpy = geo_y;
            foreach (DisplayPathInfo item in paths)
            {
                uint w = item.SourceMode.Width;
                tmpx = (tmpx < (item.SourceMode.Position.X + w)) ? (item.SourceMode.Position.X + (int)w) : tmpx;
                tmpy = (tmpy > item.SourceMode.Position.Y) ? item.SourceMode.Position.Y : tmpy;
            }
            geo_x = tmpx;
            geo_y = tmpy;
        }

        /// <summary>
        /// Tells whether target i fits the device keyword. Targets that are not available never
        /// match, and the connector type is the alias when IsUseOutputConnectorAlias is set.
        /// </summary>
        private bool devChekcer(string device, int i, bool isnot)
        {
            /* AVAILABLEのみ対象 */
            if (!allpaths[i].IsTargetAvailable)
            {
                return false;
            }
            OutputTechnology outputtech = (allpaths[i].IsUseOutputConnectorAlias) ?
                allpaths[i].OutputConnectorAlias : allpaths[i].OutputConnector;
            /* 参照モード */
            if (isnot)
            {
                // With isnot the result is true when the target is not of the named kind, and ANY
                // matches any available target; a keyword not listed gives false. INTERNAL and LCD
                // mean an INTERNAL or LVDS connector, DISPLAYPORT either DisplayPort kind, RGB an
                // HD15 connector.
                if ((device == "INTERNAL" || device == "LCD") && (outputtech != OutputTechnology.INTERNAL && outputtech != OutputTechnology.LVDS))
                {
                    return true;
                }
                if ((device == "DISPLAYPORT") && (outputtech != OutputTechnology.DISPLAYPORT_EXTERNAL && outputtech != OutputTechnology.DISPLAYPORT_EMBEDDED))
                {
                    return true;
                }
                if ((device == "RGB") && (outputtech != OutputTechnology.HD15))
                {
                    return true;
                }
                if ((device == "HDMI") && (outputtech != OutputTechnology.HDMI))
                {
                    return true;
                }
                if ((device == "DVI") && (outputtech != OutputTechnology.DVI))
                {
                    return true;
                }
                if (device == "ANY")
                {
                    return true;
                }
            }
            else
            {
                // Without isnot, ANY matches every available target, and so does a keyword equal
                // to OutputConnectorName, compared without case folding against upper-cased script
                // text.
                if (device == "ANY")
                {
                    return true;
                }
                if (device == allpaths[i].OutputConnectorName)
                {
                    return true;
                }

                // Otherwise the keyword must name the connector's kind; connector types not listed
                // match only through ANY or their name.
                switch (outputtech)
                {
                    /* RGB */
                    case OutputTechnology.HD15:
                        if (device == "RGB")
                        {
                            return true;
                        }
                        break;
                    /* INTERNAL */
                    case OutputTechnology.LVDS:
                    case OutputTechnology.INTERNAL:
                        if (device == "INTERNAL" || device == "LCD")
                        {
                            return true;
                        }
                        break;
                    /* DisplayPort */
                    case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    case OutputTechnology.DISPLAYPORT_EMBEDDED:
                        if (device == "DISPLAYPORT")
                        {
                            return true;
                        }
                        break;
                    /* HDMI */
                    case OutputTechnology.HDMI:
                        if (device == "HDMI")
                        {
                            return true;
                        }
                        break;
                    /* DVI */
                    case OutputTechnology.DVI:
                        if (device == "DVI")
                        {
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves one alternative such as "HDMI2", "!INTERNAL", "PRIMARY" or "ANY_WHEN_EXTEND" to
        /// an index into allpaths, or -1. The part before the first underscore selects a target;
        /// "_WHEN_" plus a keyword then requires a current topology.
        /// </summary>
        private int CheckAndGetDevice(string dev)
        {
            int id = -1;

            string[] condition = dev.Split('_');
            if (condition.Length <= 0)
            {
                return -1;
            }
            if (condition[0] == "PRIMARY")
            {
                // PRIMARY takes its target from the current configuration through DC_GetPrimary.
                id = DC_GetPrimary(allpaths, curpaths);
            }
            else
            {
                bool IsNot = false;
                string devidtype = null;
                string devidnum = null;
                // The first match gives an optional '!', a letter run and a digit run:
                // "HDMI2_WHEN_CLONE" gives "", "HDMI" and "2". A string with no letters leaves
                // devidtype null.
                Match devidparse = new Regex("(!?)([A-Za-z]+)([0-9]*)").Match(dev);
                if (devidparse.Success)
                {
                    if (devidparse.Groups.Count > 3)
                    {
                        devidtype = devidparse.Groups[2].Value;
                        devidnum = devidparse.Groups[3].Value;
                        if (devidparse.Groups[1].Value == "!")
                        {
                            IsNot = true;
                        }
                    }
                }
                // A number without '!' first looks for an available target whose upper-cased
                // connector name equals the whole alternative; with a WHEN suffix that comparison
                // fails, so the count below decides. A '!' selector ignores its number.
                if (!IsNot && devidnum != null && devidnum.Length > 0)
                {
                    /* DESKTOP指定 */
                    for (int i = 0; i < allpaths.Count; ++i)
                    {
                        /* AVAILABLEのみ対象 */
                        if (!allpaths[i].IsTargetAvailable)
                        {
                            continue;
                        }
                        /* DESKTOP指定表示を優先 */
                        if (dev == allpaths[i].OutputConnectorName.ToUpper())
                        {
                            id = i;
                            break;
                        }
                    }
                    if (id < 0)
                    {
                        // Otherwise the number is a 1-based position among targets of that kind:
                        // for "DVI2" with DVI targets at indexes 3 and 5 the result is 5. Zero, or
                        // a number above the candidate count, finds nothing. Candidates already in
                        // paths are still counted, so the check below then returns -1 rather than
                        // moving on.
                        int iremain = int.Parse(devidnum);
                        if (iremain > 0)
                        {
                            /* 候補リスト追加 */
                            List<int> ids = new List<int>();
                            for (int i = 0; i < allpaths.Count; ++i)
                            {
                                if (devChekcer(devidtype, i, false))
                                {
                                    ids.Add(i);
                                }
                            }
                            if (ids.Count >= iremain)
                            {
                                id = ids[iremain-1];
                            }
                        }
                    }
                }
                else
                {
                    /* モニタ検索 */
                    for (int i = 0; i < allpaths.Count; ++i)
                    {
                        /* 指定による */
                        if (devChekcer(devidtype, i, IsNot))
                        {
                            // Without a number, or with '!', the first matching target not already
                            // in paths is taken; a used one resets id and the search goes on, so
                            // repeated ANY entries pick successive targets.
                            id = i;
                            /* 重複チェック（すでにこのTargetが使用している場合は取得しない OneScreenの対策） */
                            foreach (DisplayPathInfo pathinfo in paths)
                            {
                                if (allpaths[i].TargetID == pathinfo.TargetID)
                                {
                                    id = -1;
                                }
                            }
                            if (id >= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (id < 0)
            {
                return -1;
            }

            /* 重複チェック（すでにこのTargetが使用している場合は取得しない OneScreenの対策） */
            foreach (DisplayPathInfo pathinfo in paths)
            {
                // This second check covers PRIMARY and the numbered routes, which pick a target
                // without looking at paths.
                if (allpaths[id].TargetID == pathinfo.TargetID)
                {
                    return -1;
                }
            }


            /* 指定によるチェック */
            if (id >= 0 && condition.Length > 2)
            {
                if (condition[1] == "WHEN")
                {
                    if (condition[2] == "EXTEND" && curpaths.TopologyId != Topology.Extend)
                    {
                        return -1;
                    }
                    if (condition[2] == "!EXTEND" && curpaths.TopologyId == Topology.Extend)
                    {
                        return -1;
                    }
                    if (condition[2] == "CLONE" && curpaths.TopologyId != Topology.Clone)
                    {
                        return -1;
                    }
                    if (condition[2] == "!CLONE" && curpaths.TopologyId == Topology.Clone)
                    {
                        return -1;
                    }
                    if (condition[2] == "SINGLE" && curpaths.TopologyId != Topology.Single)
                    {
                        return -1;
                    }
                    if (condition[2] == "!SINGLE" && curpaths.TopologyId == Topology.Single)
                    {
                        return -1;
                    }
                    if (condition[2] == "EXTERNAL" && curpaths.TopologyId != Topology.Single_External)
                    {
                        return -1;
                    }
                    if (condition[2] == "!EXTERNAL" && curpaths.TopologyId == Topology.Single_External)
                    {
                        return -1;
                    }
                    if (condition[2] == "ITSELFP")
                    {
                        // ITSELFP accepts only the target that is first in the current
                        // configuration, and nothing when that configuration is empty.
                        if (curpaths.Count <= 0 || allpaths[id].TargetID != curpaths[0].TargetID)
                        {
                            return -1;
                        }
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Stores its inputs and starts the per-run state: local_sourceID -1, no entries, default
        /// position (0,0). These fields are not reset anywhere else, so a second DynamicParser call
        /// on one instance continues from the first call's state.
        /// </summary>
        public DisplayScripter(IDisplayDevice dd, DisplayItem all, DisplayItem current, string[] script)
        {
            displayDevice = dd;
            scriptString = script;
            paths = new List<DisplayPathInfo>();
            allpaths = all;
            curpaths = current;

            local_sourceID = -1;
            mon_count = 0;
            max_mon_count = displayDevice.GetSupportedMultiMonitorsCount();

            geo_x = 0;
            geo_y = 0;
        }

        /// <summary>
        /// Builds paths from the script against allpaths and stores them, with the Setter flags, in
        /// items. Parse errors are not reported: any exception ends the parse, keeping the entries
        /// built so far, and the checks and storing below still run.
        /// </summary>
        public void DynamicParser(ref DisplayItem items)
        {
            try
            {
                string _scrp = String.Join("", scriptString);
                TextReader tr = new StringReader(_scrp);
                XmlTextReader reader = new XmlTextReader(tr);
                // External references in the script are not resolved.
                reader.XmlResolver = null;

                reader.ReadToFollowing("Generator");
                while (reader.Read())
                {
                    // Each Display sibling goes to genMonitor as its own subtree reader, in
                    // document order, which source sharing and default placement depend on.
                    if (reader.Name == "Displays" && reader.ReadToFollowing("Display"))
                    {
                        do
                        {
                            genMonitor(reader.ReadSubtree());
                        } while (reader.ReadToNextSibling("Display"));
                    }
                    if (reader.Name == "Setter" && reader.HasAttributes)
                    {
                        if (reader.MoveToAttribute("sourceresolution"))
                        {
                            // Setter flags: "0" is false and any other integer true; an absent
                            // attribute leaves the flag in items as it was.
                            items.IsSourceResolution = (int.Parse(reader.GetAttribute("sourceresolution")) == 0) ? false : true;
                        }
                        if (reader.MoveToAttribute("targetmonitor"))
                        {
                            items.IsTargetMonitor = (int.Parse(reader.GetAttribute("targetmonitor")) == 0) ? false : true;
                        }
                        if (reader.MoveToAttribute("largedesktop"))
                        {
                            items.IsLargeDesktop = (int.Parse(reader.GetAttribute("largedesktop")) == 0) ? false : true;
                        }
                    }

                }
            }
            catch (Exception)
            {
            }

            // These checks only clear IsShown and nothing here sets it to true, so an entry that
            // found no target, or more Display entries than the device supports, hides the result.
            if (mon_count != paths.Count)
            {
                items.IsShown = false;
            }
            if (mon_count > max_mon_count)
            {
                items.IsShown = false;
            }

            uint maxSourceID = 0;

            foreach (DisplayPathInfo item in paths)
            {
                if (item.SourceID > maxSourceID)
                {
                    maxSourceID = item.SourceID;
                }
            }

            // The built paths are handed to items, and the topology is then worked out from the
            // new contents.
            items.SetAll(paths);

            DisplayItem.CalculateTopologyId(ref items);
        }

        /// <summary>
        /// Rebuilds items from its own Generator script without any device; an empty script changes
        /// nothing, otherwise items is cleared and refilled. As in DynamicParser, an exception ends
        /// the parse silently and the topology is still calculated from what was read.
        /// </summary>
        public static void StaticParser(ref DisplayItem items)
        {
            if (items.Generator.Length > 0)
            {
                try
                {
                    items.Clear();
                    TextReader tr = new StringReader(String.Join("", items.Generator));
                    XmlTextReader reader = new XmlTextReader(tr);
                    reader.XmlResolver = null;

                    reader.ReadToFollowing("Generator");
                    while (reader.Read())
                    {
                        if (reader.Name == "Displays")
                        {
                            // nowsourceid restarts at 0 for each Displays element, so a first
                            // Display without a source attribute gets ID 1, and one with
                            // source="0" still opens a new source while items is empty.
                            int nowsourceid = 0;
                            if (reader.ReadToFollowing("Display"))
                            {
                                do
                                {
                                    staticGenMonitor(reader.ReadSubtree(), ref nowsourceid, ref items);
                                } while (reader.ReadToNextSibling("Display"));
                            }
                        }
                        if (reader.Name == "Setter" && reader.HasAttributes)
                        {
                            if (reader.MoveToAttribute("sourceresolution"))
                            {
                                items.IsSourceResolution = (int.Parse(reader.GetAttribute("sourceresolution")) == 0) ? false : true;
                            }
                            if (reader.MoveToAttribute("targetmonitor"))
                            {
                                items.IsTargetMonitor = (int.Parse(reader.GetAttribute("targetmonitor")) == 0) ? false : true;
                            }
                            if (reader.MoveToAttribute("largedesktop"))
                            {
                                items.IsLargeDesktop = (int.Parse(reader.GetAttribute("largedesktop")) == 0) ? false : true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                DisplayItem.CalculateTopologyId(ref items);
            }
        }

        /// <summary>
        /// Writes items as a script that the two parsers read back: one Display entry per active
        /// path in source order, then the Setter flags. The mode and position go in only with
        /// IsSourceResolution, the monitor IDs only with IsTargetMonitor; without them
        /// DynamicParser takes the preferred mode and places the entries side by side.
        /// </summary>
        public static string[] GenerateXML(DisplayItem items)
        {
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            // Lines end in "\n" and Indentation 0 puts each element on its own line without
            // leading spaces; the return splits the text back into lines, each given its "\n"
            // again, so joining the array restores the text.
            sw.NewLine = "\n";
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 0;
            writer.WriteProcessingInstruction("xml", "version=\"1.0\"");
            writer.WriteStartElement("Generator");
            writer.WriteStartElement("Displays");
            /* 同じソースのパスは続けて書く（パーサは直前のエントリとだけ比べる） */
            foreach (DisplayPathInfo path in items.OrderBy(p => p.SourceID))
            {
                // Paths without a valid source are left out.
                if (path.SourceID == DisplayPathInfo.InvalidSourceID)
                {
                    continue;
                }
                writer.WriteStartElement("Display");
                Module1.WriteAttribute(writer, "source", path.SourceID.ToString());
                // The upper-cased connector name is written as the device; when it has a number
                // after its letters, CheckAndGetDevice first looks for a target with that exact
                // name.
                Module1.WriteAttribute(writer, "device", path.OutputConnectorName.ToUpper());
                // The reverse of the rot parsing; any other rotation is written as 0.
                int rot = (path.Rotation == Rotation.Rotate90) ? 90 : (path.Rotation == Rotation.Rotate180) ? 180 : (path.Rotation == Rotation.Rotate270) ? 270 : 0;
                Module1.WriteAttribute(writer, "rot", rot.ToString());
                if (items.IsSourceResolution)
                {
                    SourceModeInfo smode = path.SourceMode;
                    Module1.WriteAttribute(writer, "width", smode.Width.ToString());
                    Module1.WriteAttribute(writer, "height", smode.Height.ToString());
                    Module1.WriteAttribute(writer, "left", smode.Position.X.ToString());
                    Module1.WriteAttribute(writer, "top", smode.Position.Y.ToString());
                    Module1.WriteAttribute(writer, "gridx", smode.Grid.X.ToString());
                    Module1.WriteAttribute(writer, "gridy", smode.Grid.Y.ToString());
                    // The format's enum value times 8 is written; the parsers read back only 8, 16
                    // and 24 as such and treat anything else as 32 bpp.
                    Module1.WriteAttribute(writer, "color", ((int)smode.PixelFormat * 8).ToString());
                    Rational vsync = path.TargetMode.vSyncFreq;
                    // The refresh rate goes out in the hex freqn/freqd form the parsers read; a
                    // zero denominator leaves it out.
                    if (vsync.Denominator != 0)
                    {
                        Module1.WriteAttribute(writer, "freqn", vsync.Numerator.ToString("X"));
                        Module1.WriteAttribute(writer, "freqd", vsync.Denominator.ToString("X"));
                    }
                    if (path.Scaling != ScalingType.Unknown)
                    {
                        // Scaling is written by enum name except AspectRatioCenterdMax, which goes
                        // out as the "AspectRatioCenterd" the parsers expect; names outside the
                        // six the parsers know are ignored on reading.
                        Module1.WriteAttribute(writer, "scale", (path.Scaling == ScalingType.AspectRatioCenterdMax) ? "AspectRatioCenterd" : path.Scaling.ToString());
                    }
                }
                if (items.IsTargetMonitor)
                {
                    // EDID IDs in hex and the friendly monitor name, read back into a new
                    // TargetDeviceName by both parsers.
                    Module1.WriteAttribute(writer, "edidm", path.TargetDevice.EdidManufactureId.ToString("X"));
                    Module1.WriteAttribute(writer, "edidp", path.TargetDevice.EdidProductCodeId.ToString("X"));
                    Module1.WriteAttribute(writer, "monitor", path.TargetDevice.MonitorFriendlyDeviceName);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Setter");
            // Flags as "1" or "0", matching the Setter parsing.
            Module1.WriteAttribute(writer, "sourceresolution", items.IsSourceResolution ? "1" : "0");
            Module1.WriteAttribute(writer, "targetmonitor", items.IsTargetMonitor ? "1" : "0");
            Module1.WriteAttribute(writer, "largedesktop", items.IsLargeDesktop ? "1" : "0");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Close();
            return Array.ConvertAll(sw.ToString().Split('\n'), line => line + "\n");
        }

        /* 静的パーサ */
        static void staticGenMonitor(XmlReader reader, ref int nowsourceid, ref DisplayItem items)
        {
            // Builds one entry from a Display subtree alone: sizes and position default to 0, and
            // grid, preferred mode and placement are not used. Source sharing follows the same
            // last-source rule as genMonitor, against the last entry in items.
            int sourceID;

            // A fresh path, so every field the attributes do not set keeps its default, including
            // the OutputConnector passed to TargetDeviceName.
            DisplayPathInfo dpathinfo = new DisplayPathInfo();
            bool found = false;
            while (reader.Read())
            {
                if (reader.Name == "Display" && reader.HasAttributes)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return;
            }

            /* デバイス */
            string attr = null;
            if (reader.MoveToAttribute("device"))
            {
                attr = reader.GetAttribute("device");
            }
            if (attr == null)
            {
                attr = "ANY";
            }
            // Stored upper-cased, with ANY when the attribute is absent; it is not split or
            // matched to a target here.
            dpathinfo.OutputConnectorDisplayName = attr.ToUpper();

            /* デフォルト */
            uint resix = 0;
            uint resiy = 0;
            uint x = 0;
            uint y = 0;

            if (reader.MoveToAttribute("width"))
            {
                resix = (uint)int.Parse(reader.GetAttribute("width"));
            }

            if (reader.MoveToAttribute("height"))
            {
                resiy = (uint)int.Parse(reader.GetAttribute("height"));
            }

            if (reader.MoveToAttribute("left"))
            {
                x = (uint)int.Parse(reader.GetAttribute("left"));
            }

            if (reader.MoveToAttribute("top"))
            {
                y = (uint)int.Parse(reader.GetAttribute("top"));
            }


            // As in genMonitor, RefreshRate here follows the freq attributes.
            if (reader.MoveToAttribute("freq"))
            {
                TargetModeInfo m = dpathinfo.TargetMode;
                Rational r = new Rational(double.Parse(reader.GetAttribute("freq"), CultureInfo.InvariantCulture));
                m.vSyncFreq = r;
                dpathinfo.TargetMode = m;
                Rational vsync = dpathinfo.TargetMode.vSyncFreq;
                dpathinfo.RefreshRate = vsync;
            }

            if (reader.MoveToAttribute("freqd") && reader.MoveToAttribute("freqn"))
            {
                TargetModeInfo m = dpathinfo.TargetMode;
                Rational r = new Rational((uint)int.Parse(reader.GetAttribute("freqn"), NumberStyles.HexNumber), (uint)int.Parse(reader.GetAttribute("freqd"), NumberStyles.HexNumber));
                m.vSyncFreq = r;
                dpathinfo.TargetMode = m;
                Rational vsync = dpathinfo.TargetMode.vSyncFreq;
                dpathinfo.RefreshRate = vsync;
            }

            if (reader.MoveToAttribute("rot"))
            {
                int rot = int.Parse(reader.GetAttribute("rot"));
                switch (rot)
                {
                    case 90:
                        dpathinfo.Rotation = Rotation.Rotate90;
                        break;
                    case 180:
                        dpathinfo.Rotation = Rotation.Rotate180;
                        break;
                    case 270:
                        dpathinfo.Rotation = Rotation.Rotate270;
                        break;
                    default:
                        dpathinfo.Rotation = Rotation.Rotate0;
                        break;
                }
            }

            // Same rule as in genMonitor: an explicit source wins, otherwise the ID is one above
            // nowsourceid, which opens a new source.
            sourceID = nowsourceid;
            if (reader.MoveToAttribute("source"))
            {
                sourceID = int.Parse(reader.GetAttribute("source"));
            }
            else
            {
                sourceID++;
            }
            ColorFormat colorMode = ColorFormat._32bpp;
            if (reader.MoveToAttribute("color"))
            {
                int color = int.Parse(reader.GetAttribute("color"));
                switch (color)
                {
                    case 8:
                        colorMode = ColorFormat._8bpp;
                        break;
                    case 16:
                        colorMode = ColorFormat._16bpp;
                        break;
                    case 24:
                        colorMode = ColorFormat._24bpp;
                        break;
                    case 32:
                    default:
                        colorMode = ColorFormat._32bpp;
                        break;
                }
            }
            if (reader.MoveToAttribute("scale"))
            {
                if (reader.GetAttribute("scale") == "AspectRatioCenterd")
                {
                    dpathinfo.Scaling = ScalingType.AspectRatioCenterdMax;
                }
                else if (reader.GetAttribute("scale") == "Centered")
                {
                    dpathinfo.Scaling = ScalingType.Centered;
                }
                else if (reader.GetAttribute("scale") == "Custom")
                {
                    dpathinfo.Scaling = ScalingType.Custom;
                }
                else if (reader.GetAttribute("scale") == "Identity")
                {
                    dpathinfo.Scaling = ScalingType.Identity;
                }
                else if (reader.GetAttribute("scale") == "Preferred")
                {
                    dpathinfo.Scaling = ScalingType.Preferred;
                }
                else if (reader.GetAttribute("scale") == "Stretched")
                {
                    dpathinfo.Scaling = ScalingType.Stretched;
                }
            }
            /* デバイス情報の取得 */
            uint EDIDmID = 0x0000;
            uint EDIDpID = 0x0000;
            string maName = string.Empty;
            if (reader.MoveToAttribute("edidm"))
            {
                EDIDmID = (uint)int.Parse(reader.GetAttribute("edidm"), NumberStyles.HexNumber);
            }
            if (reader.MoveToAttribute("edidp"))
            {
                EDIDpID = (uint)int.Parse(reader.GetAttribute("edidp"), NumberStyles.HexNumber);
            }
            if (reader.MoveToAttribute("monitor"))
            {
                maName = reader.GetAttribute("monitor");
            }
            TargetDeviceName dn = new TargetDeviceName(dpathinfo.OutputConnector, EDIDmID, EDIDpID, maName, string.Empty);
            dpathinfo.TargetDevice = dn;


            // A shared entry copies the last item's source mode without taking a grid; a new
            // source records its ID in nowsourceid for the caller's next Display.
            if (sourceID == nowsourceid && items.Count > 0)
            {
                /* ソースIDが同じなら同じソースで描画されていることになる */
                DisplayPathInfo dpp = items[items.Count - 1];
                dpathinfo.SourceMode = dpp.SourceMode.Clone();
                dpathinfo.SourceID = (uint)sourceID;
                items.Add(dpathinfo);
            }
            else
            {
                SourceModeInfo smode = new SourceModeInfo(resix, resiy, colorMode, new PointL((int)x, (int)y));
                dpathinfo.SourceMode = smode;
                dpathinfo.SourceID = (uint)sourceID;
                nowsourceid = sourceID;
                items.Add(dpathinfo);
            }
        }

        /// <summary>
        /// Returns the allitem index of the primary target, matched by TargetID, or -1.
        /// </summary>
        public int DC_GetPrimary(DisplayItem allitem, DisplayItem curitem)
        {
            /* クローンの場合のみ、2個めのIDがINTERNALならそちら側を使う場合がある。 */
            if (curitem.TopologyId == Topology.Clone && curitem.Count > 1)
            {
                // This INTERNAL case returns -1, without the source-0 fallback, when the target is
                // not in allitem; the connector is compared directly, not through its alias.
                if (curitem[1].OutputConnector == OutputTechnology.INTERNAL)
                {
                    for (int i = 0; i < allitem.Count; ++i)
                    {
                        if (curitem[1].TargetID == allitem[i].TargetID)
                        {
                            return i;
                        }
                    }
                    return -1;
                }
            }

            // Otherwise the primary is the first current path on source 0.
            for (int c = 0; c < curitem.Count; ++c)
            {
                if (curitem[c].SourceID == 0)
                {
                    for (int i = 0; i < allitem.Count; ++i)
                    {
                        if (curitem[c].TargetID == allitem[i].TargetID)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }


        #region IDisposable member
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only paths is released, and only when its object implements IDisposable.
                IDisposable disposable = paths as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

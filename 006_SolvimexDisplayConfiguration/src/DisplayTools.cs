/*
 * Reads, builds and applies display path layouts. GetOSSettings turns each connected monitor's
 * EDID into a key and finds the matching stored layout under the graphics driver registry keys. It
 * returns cloned paths filled with the stored source and target modes, or null on any failure.
 * GenerateDisplayConfiguration builds single, mirrored or side-by-side layouts from the first
 * paths of a base item. SetDisplayConfiguration reorders and renumbers an extended layout, then
 * applies or tests it inside a DisplayManager transaction. The comparers group paths by adapter
 * and then order them by source ID, target ID or internal-panel priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Win32;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Utility.Misc;
namespace Solvimex.Display.Configuration
{
    /// <summary>
    /// ソースIDの降順でソートする
    /// </summary>
    internal class DisplayItemSortBySourceID : IComparer<DisplayPathInfo>
    {
        /// <summary>
        /// NOTE:ソースIDの降順でソートする 
        /// </summary>
        public int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            // Paths on different adapters are grouped by adapter path first, so source IDs are
            // compared only within one adapter. Example on one adapter: source IDs 0, 2, 1 sort to
            // 2, 1, 0.
            if (x.AdapterDevicePath != y.AdapterDevicePath)
            {
                return string.Compare(x.AdapterDevicePath, y.AdapterDevicePath);
            }
            var xval = x.SourceID;
            var yval = y.SourceID;

            if (xval == yval)
                return 0;
            if (xval > yval)
                return -1;
            return 1;
        }
    }

    /// <summary>
    ///ターゲットの昇順/降順でソートする
    /// </summary>
    internal class DisplayPathInfoSortByTargetID : IComparer<DisplayPathInfo>
    {
        /// <summary>
        /// These are the comparison results for the lower and the higher target ID. The
        /// parameterless constructor sorts ascending, and asc=false swaps the two values to sort
        /// descending.
        /// </summary>
        int leftvalue = -1;
        int rightvalue = 1;
        public DisplayPathInfoSortByTargetID()
        {

        }
        public DisplayPathInfoSortByTargetID(bool asc)
        {
            //ascがFALSEの場合、値を逆転しておく
            if (!asc)
            {
                leftvalue = 1;
                rightvalue = -1;
            }
        }
        public int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            if (x.AdapterDevicePath != y.AdapterDevicePath)
            {
                return string.Compare(x.AdapterDevicePath, y.AdapterDevicePath);
            }
            if (x.TargetID == y.TargetID)
                return 0;
            if (x.TargetID >= y.TargetID)
                return rightvalue;
            return leftvalue;
        }
    }


    /// <summary>
    /// ソース表示の昇順にソートする
    /// </summary>
    internal partial class DisplayPathInfoSortForSet : IComparer<DisplayPathInfo>
    {
        /// <summary>
        /// This is the same sign pair as in the target ID comparer, and it is swapped when asc is
        /// false.
        /// </summary>
        int leftvalue = -1;
        int rightvalue = 1;
        public DisplayPathInfoSortForSet()
        {

        }
        public DisplayPathInfoSortForSet(bool asc)
        {
            //ascがFALSEの場合、値を逆転しておく
            if (!asc)
            {
                leftvalue = 1;
                rightvalue = -1;
            }
        }
    }

    /// <summary>
    /// 優先度の高いものを最初に持ってくるためのソート
    /// </summary>
    internal class DisplayPathInfoSortForInternalLCD : IComparer<DisplayPathInfo>
    {
        int leftvalue = -1;
        int rightvalue = 1;
        public DisplayPathInfoSortForInternalLCD()
        {

        }
        public DisplayPathInfoSortForInternalLCD(bool asc)
        {
            //ascがFALSEの場合、値を逆転しておく
            if (!asc)
            {
                leftvalue = 1;
                rightvalue = -1;
            }
        }
        /// <summary>
        /// With the default signs, an internal panel sorts before every other connector. Two
        /// non-internal paths, or two internal ones, compare equal, so their relative order is left
        /// to the sort.
        /// </summary>
        public int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            if (x.GetOutputConnector() == y.GetOutputConnector())
                return 0;
            if (x.GetOutputConnector() == OutputTechnology.INTERNAL)
                return leftvalue;
            if (y.GetOutputConnector() == OutputTechnology.INTERNAL)
                return rightvalue;
            return 0;
        }
    }

    public class DisplayTools
    {
        /// <summary>
        /// 構成情報のキー名
        /// HKLM以下のフルパスのキー名
        /// </summary>
        private const string ConfigurationKeyName = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers\Configuration";

        /// <summary>
        /// モニター情報のキー名
        /// HKLM以下のフルパスのキー名
        /// </summary>
        private const string ConnectibityKeyName = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers\Connectivity";

        /// <summary>
        /// ディスプレイ構成の設定を行う
        /// </summary>
        internal static bool SetDisplayConfiguration(DisplayItem item, bool istest = false)
        {
            // A null item returns false before any logging or device call.
            if (item == null)
                return false;
            LogHelper.Write("SetDisplayConfiguration Test={0}", istest);
            foreach (var path in item)
            {
                LogHelper.Write("{0} {1}", path.ToString(), path.SourceMode.ToString());
            }
            // From here on, the sorting and source ID swaps act on the clone, and the clone is
            // what gets applied.
            item = item.Clone();


            if (item.TopologyId == Topology.Extend)
            {
                // Paths are sorted by source ID descending within each adapter, then by
                // DisplayPathInfoSortForSet, whose order decides which path ends up first.
                item.Sort(new DisplayItemSortBySourceID());
                item.Sort(new DisplayPathInfoSortForSet());
                //ソースIDの修正
                //2画面モードで SourceIDが0以外の場合、OSで拒否される（Clone同様）ので
                //PathIndexに応じて、Sorce=0を他と交換して、先頭をSource=0になるようにする
                if (item.IsSourceResolution && item.Count > 0 && item[0].SourceID != 0)
                {
                    // Swaps the first path's source ID with 0 across all paths, so paths that
                    // shared either ID still share it afterwards. Example: IDs 2, 0, 1 become 0,
                    // 2, 1.
                    var origin = item[0].SourceID;
                    for (int i = 0; i < (int)item.Count; i++)
                    {
                        if (item[i].SourceID == origin)
                            item[i].SourceID = 0;
                        else if (item[i].SourceID == 0)
                            item[i].SourceID = origin;
                    }
                    item[0].SourceID = 0;
                }
            }


            foreach (var path in item)
            {
                LogHelper.Write("{0} {1}", path.ToString(), path.SourceMode.ToString());
            }

            // The transaction begins before the set call and ends in finally, so End runs whether
            // the call returns or throws. istest selects SetDisplayStateTest instead of
            // SetDisplayState.
            using (var dm = new DisplayManager())
            {
                try
                {
                    dm.SetTransaction(TransactionMode.Start);

                    if (istest)
                        return dm.SetDisplayStateTest(item);
                    else
                        return dm.SetDisplayState(item);
                }
                finally
                {
                    dm.SetTransaction(TransactionMode.Stop);
                }
            }
        }

        /// <summary>
        /// 次に使うべきソースIDと、新しいソースを配置できる位置情報を返す
        /// Tupple.Item1 = ソースID
        /// Tupple.Item2 = Position
        /// </summary>
        public static Tuple<uint, PointL> GetNextSouceIDandPosition(DisplayItem item)
        {
            // Any layout that is not extended gets source ID 0 at the origin.
            if (item.TopologyId != Topology.Extend)
                return new Tuple<uint, PointL>(0, new PointL());
            uint srcid = 0;
            int x = 0;
            int y = 0;

            int tmpint;

            for (int i = 0; i < item.Count; i++)
            {
                // Paths with InvalidSourceID are skipped for both the ID and the position.
                if (item[i].SourceID != DisplayPathInfo.InvalidSourceID)
                {
                    // srcid ends one above the highest valid source ID, and x ends at the right
                    // edge of the rightmost source. y ends at the lowest top edge and is never
                    // above 0, because it starts there. Example: source 0 at (0,0) with width 1920
                    // and source 1 at (1920,-100) with width 1280 give ID 2 at (3200,-100).
                    if (srcid <= item[i].SourceID)
                        srcid = item[i].SourceID + 1;

                    tmpint = item[i].SourceMode.Position.X + (int)item[i].SourceMode.Width;
                    if (x < tmpint)
                        x = tmpint;
                    tmpint = item[i].SourceMode.Position.Y;
                    if (y > tmpint)
                        y = tmpint;

                }
            }
            LogHelper.Write("Next SourceID={0} Positon={1},{2}", srcid, x, y);
            return new Tuple<uint, PointL>(srcid, new PointL(x, y));
        }

        /// <summary>
        /// OS上に保存されている設定情報をもとに、必要な構成情報を取得する
        /// </summary>
        public static List<DisplayPathInfo> GetOSSettings(DisplayItem item, Topology topology)
        {
            //モニターのキー情報を作成
            //モニターの順番がEDID情報を元に作成されているのでそれに従い、ソート
            Dictionary<string, DisplayPathInfo> dicMonitors = new Dictionary<string, DisplayPathInfo>();
            List<DisplayPathInfo> retval = new List<DisplayPathInfo>();

            //Registryのキー文字列を検索する為の文字列を作成
            StringBuilder sbpattern = new StringBuilder();
            try
            {
                //モニター情報のキーを作成
                using (IDisplayDevice dd = DisplayDevice.CreateInstance())
                {
                    foreach (var path in item)
                    {
                        string keyname = getOSMonitorKey(dd.GetEDID(path));
                        if (!string.IsNullOrEmpty(keyname))
                        {
                            // A monitor with no usable EDID key is left out of both the dictionary
                            // and the pattern. If two monitors produce the same key, Add throws,
                            // and the catch turns that into a null result.
                            dicMonitors.Add(keyname, path);
                            // Adds one capture group per monitor for a run of characters up to a
                            // '^'. With the trailing (.*), the pattern matches names made of
                            // monitor keys joined by '^' followed by a tail.
                            sbpattern.Append(@"([^\^]*)\^");
                        }
                    }
                }
                if (dicMonitors.Keys.Count <= 0)
                    throw new Exception("Keys is empty");
                sbpattern.Append("(.*)");
                //各種キーの中から接続モニターの情報が一致するキー名を検索
                string keyName = string.Empty;
                using (RegistryKey lkey = Registry.LocalMachine.OpenSubKey(ConnectibityKeyName))
                {
                    if (lkey == null)
                        throw new Exception("Cannot open RegistryKey");

                    foreach (string sname in lkey.GetSubKeyNames())
                    {
                        var m = Regex.Match(sname, sbpattern.ToString());
                        if (m.Success && m.Groups.Count > dicMonitors.Keys.Count + 1)
                        {
                            List<string> matchmonitors = new List<string>();
                            // The loop stops before the last group, which is the (.*) tail, and
                            // counts each distinct monitor key only once.
                            for (int i = 1; i < m.Groups.Count - 1; i++)
                            {
                                if ((!matchmonitors.Contains(m.Groups[i].Value)) && dicMonitors.Keys.Contains(m.Groups[i].Value))
                                {
                                    matchmonitors.Add(m.Groups[i].Value);
                                }
                            }
                            // A subkey is chosen only when its captured segments hold every
                            // connected monitor's key, in any order, and the tail contains no
                            // further '^'. This means it names exactly as many monitors as the
                            // dictionary holds.
                            if (matchmonitors.Count == dicMonitors.Keys.Count && !(m.Groups[m.Groups.Count - 1].Value.Contains('^')))
                            {
                                keyName = sname;
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(keyName))
                        throw new Exception("Cannot found Monitor Key Name");
                }

                //現在のjtopologyを示すキーからターゲット情報を作成
                uint currentSourceID = 0;
                // Opens the matched Connectivity subkey. Its value named after the requested
                // topology lists the monitors of that layout.
                using (RegistryKey lkey = Registry.LocalMachine.OpenSubKey(ConnectibityKeyName + @"\" + keyName))
                {
                    if (lkey == null)
                        throw new Exception("Cannot open Registyr Key");

                    string topologyvalname = string.Empty;
                    switch (topology)
                    {
                        case Topology.Internal:
                            topologyvalname = "Internal";
                            break;
                        case Topology.External:
                            topologyvalname = "External";
                            break;
                        case Topology.Clone:
                            topologyvalname = "Clone";
                            break;
                        case Topology.Extend:
                            topologyvalname = "eXtend";
                            break;
                    }
                    // From here on, keyName holds this value rather than the subkey name. It is
                    // also the prefix searched for under the Configuration key below.
                    keyName = lkey.GetValue(topologyvalname) as string;
                    if (string.IsNullOrEmpty(keyName))
                        throw new Exception("Cannot Get Monkeyname");

                    //余計な文字を改行文字を削除して、先頭からソースID順に保持されている
                    keyName = keyName.Replace("\0", string.Empty);
                    // '+' separates sources and '*' separates monitors that share one source, so
                    // each '+' segment advances the source ID. Example: "A*B" gives both paths
                    // source 0, while "A+B" gives A source 0 and B source 1. A segment with no
                    // known monitor still advances the ID.
                    foreach (var val in keyName.Split(new char[] { '+' }))
                    {
                        foreach (var val2 in val.Split(new char[] { '*' }))
                        {
                            if (dicMonitors.ContainsKey(val2))
                            {
                                var pathinfo = dicMonitors[val2].Clone();
                                pathinfo.SourceID = currentSourceID;
                                retval.Add(pathinfo);
                            }
                        }
                        currentSourceID++;
                    }
                }

                //構成に関する情報のキーからターゲット情報を取得
                using (RegistryKey configroot = Registry.LocalMachine.OpenSubKey(ConfigurationKeyName))
                {
                    if (configroot == null)
                        throw new Exception("cannot open registry key");

                    string targetkeyname = string.Empty;
                    foreach (string sname in configroot.GetSubKeyNames())
                    {
                        // Group 1 is the subkey name up to its first '^', and it must equal the
                        // topology value exactly.
                        var m = Regex.Match(sname, @"([^\^]*)(.*)");
                        if (m.Success && m.Groups.Count == 3 && m.Groups[1].Value == keyName)
                        {
                            targetkeyname = sname;
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(targetkeyname))
                        throw new Exception("Cannot found target key name");

                    using (RegistryKey infokey = configroot.OpenSubKey(targetkeyname))
                    {
                        if (infokey == null)
                            throw new Exception("Cannot Open Target Key");

                        //typeは必ずSourceから始めて、ソースのキー
                        int typecounter = 0;
                        currentSourceID = DisplayPathInfo.InvalidSourceID;
                        // Paths are visited in the source ID order in which they were added above.
                        // typecounter numbers the paths within one source and restarts at 0
                        // whenever the source changes.
                        for (int i = 0; i < retval.Count; i++)
                        {
                            if (currentSourceID != retval[i].SourceID)
                                typecounter = 0;
                            currentSourceID = retval[i].SourceID;

                            // Subkeys are named by two decimal digits. For example, source 0 with
                            // two paths reads 00\00 and 00\01, and source 1 reads 01\00.
                            string hextxt = string.Format("{0:D2}", currentSourceID);
                            using (RegistryKey slkey = infokey.OpenSubKey(hextxt))
                            {
                                if (slkey == null)
                                    throw new Exception("Cannot open SourceKey");
                                // Every path sharing a source reads the same source subkey again.
                                retval[i].SourceMode = GetSourceModeInfoFromRegistry(retval[i].SourceMode, slkey);

                                hextxt = string.Format("{0:D2}", typecounter);
                                using (RegistryKey mlkey = slkey.OpenSubKey(hextxt))
                                {
                                    if (mlkey == null)
                                        throw new Exception("Cannot open modeky");

                                    Rotation rot = Rotation.Idintify;
                                    ScalingType scaling = ScalingType.Unknown;
                                    retval[i].TargetMode = GetTargetModeInfoFromRegistry(retval[i].TargetMode, mlkey, out rot, out scaling);
                                    retval[i].Rotation = rot;
                                    retval[i].Scaling = scaling;
                                }
                            }

                            //ターゲットのカウンタをインクリメントしておく
                            typecounter++;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure along the way is logged and turned into a null result. This includes
                // a key that cannot be opened and a registry value that is missing or not an
                // integer.
                LogHelper.Write(e.Message);
                return null;
            }
            LogHelper.Write("GetOSSettings");
            foreach (var val in retval)
            {
                LogHelper.Write("{0} {1}", val.ToString(), val.SourceMode.ToString());
            }

            return retval;
        }

        /// <summary>
        /// モニターのキー名を生成
        /// </summary>
        private static string getOSMonitorKey(byte[] edid)
        {
            // An EDID shorter than 128 bytes gives an empty key, and GetOSSettings then leaves
            // that monitor out.
            if (edid == null || edid.Length <= 127)
                return string.Empty;
            StringBuilder sbname = new StringBuilder();


            //製造者ID
            int edidstrpos = 8;
            // Each letter comes from a 5-bit field of the two bytes at offset 8, added to '@', so
            // 1 maps to 'A' and 26 maps to 'Z'.
            sbname.AppendFormat("{0}{1}{2}",
                (char)(((edid[edidstrpos] & 0x7c) >> 2) + '@'),
                (char)(((edid[edidstrpos] & 0x03) << 3 | (edid[edidstrpos + 1] & 0xe0) >> 5) + '@'),
                (char)((edid[edidstrpos + 1] & 0x1f) + '@')
                );

            // The next two bytes are read low byte first and appended as four uppercase hex
            // digits.
            ushort vendorcode = (ushort)(edid[edidstrpos + 3] << 8 | edid[edidstrpos + 2]);
            sbname.AppendFormat("{0:X4}", vendorcode & 0xFFFF);

            //シリアル番号
            bool dsn = false;
            // The first of these blocks that yields serial text wins. Only when none does is the
            // numeric serial below used.
            foreach (int i in new int[3] { 0x48, 0x5a, 0x6c })
            {
                string val = getDetailedTimingMonitorDescriptionsSerialNumber(edid, i);
                if (!string.IsNullOrEmpty(val))
                {
                    dsn = true;
                    sbname.Append(val);
                    break;
                }
            }

            if (!dsn)
            {
                // Four bytes are read least significant first and appended in decimal.
                uint serialnb = (uint)edid[edidstrpos + 4] | (uint)edid[edidstrpos + 5] << 8 | (uint)edid[edidstrpos + 6] << 16 | (uint)edid[edidstrpos + 7] << 24;
                sbname.AppendFormat("{0}", serialnb);
            }

            int prdcode = edid[edidstrpos + 8];
            // Example: byte 25 gives 2015, which is appended as hex 07DF.
            int manufactur = edid[edidstrpos + 9] + 1990;
            sbname.AppendFormat("_{0:X2}_{1:X4}", prdcode, manufactur);

            // The key ends with byte 127 as two hex digits.
            sbname.AppendFormat("_{0:X2}", (int)edid[127]);

            return sbname.ToString();
        }

        private static string getDetailedTimingMonitorDescriptionsSerialNumber(byte[] edid, int bi)
        {
            // A block that would run past the end of the array gives an empty string.
            if (edid.Length - bi < 18)
                return string.Empty;
            if (edid[bi] != 0 || edid[bi + 1] != 0 || edid[bi + 2] != 0 || edid[bi + 4] != 0)
                return string.Empty;
            // A block that passes the check above is read as serial text only when its fourth byte
            // is 255. The text starts at the block's sixth byte.
            bi += 3;
            if (edid[bi] == 255)
            {
                bi += 2;
                return getDescriptionsAsciiData(edid, bi);
            }
            return string.Empty;
        }

        private static string getDescriptionsAsciiData(byte[] edid, int bi)
        {
            if (edid.Length - bi < 13)
                return string.Empty;

            StringBuilder sbval = new StringBuilder();
            bool found = false;
            // Reads at most 13 bytes and returns them only if a 0x0A ends the text within that
            // span. Thirteen bytes without 0x0A give an empty string, so the caller tries the next
            // block.
            for (int i = 0; i < 13; i++)
            {
                if (edid[bi + i] == 0x0A)
                {
                    found = true;
                    break;
                }
                sbval.Append((char)edid[bi + i]);
            }
            if (found)
                return sbval.ToString();
            return string.Empty;
        }

        /// <summary>
        /// レジストリのキーからSourceMode情報を取得
        /// </summary>
        private static SourceModeInfo GetSourceModeInfoFromRegistry(SourceModeInfo smi, RegistryKey key)
        {
            // Missing values default to 0. A stored value that is not a 32-bit integer makes the
            // cast throw.
            smi.Width = (uint)(int)key.GetValue("PrimSurfSize.cx", 0);
            smi.Height = (uint)(int)key.GetValue("PrimSurfSize.cy", 0);

            int x = (int)key.GetValue("Position.cx", 0);
            int y = (int)key.GetValue("Position.cy", 0);
            smi.Position = new PointL(x, y);

            return smi;
        }

        /// <summary>
        /// レジストリのキーからTargetMode情報を取得
        /// </summary>
        private static TargetModeInfo GetTargetModeInfoFromRegistry(TargetModeInfo tmi, RegistryKey key, out Rotation rot, out ScalingType scaling)
        {
            uint w = (uint)(int)key.GetValue("ActiveSize.cx", 0);
            uint h = (uint)(int)key.GetValue("ActiveSize.cy", 0);
            tmi.ActiveSize = new Region2D(w, h);

            // Missing frequency parts default to 1, so an absent pair reads as 1/1.
            uint numerator = (uint)(int)key.GetValue("HSyncFreq.Numerator", 1);
            uint denominator = (uint)(int)key.GetValue("HSyncFreq.Denominator", 1);
            tmi.hSyncFreq = new Rational(numerator, denominator);
            numerator = (uint)(int)key.GetValue("VSyncFreq.Numerator", 1);
            denominator = (uint)(int)key.GetValue("VSyncFreq.Denominator", 1);
            tmi.vSyncFreq = new Rational(numerator, denominator);

            tmi.PixelRate = (long)(int)key.GetValue("PixelRate", 0);
            rot = (Rotation)(int)key.GetValue("Rotation", 0);
            scaling = (ScalingType)(int)key.GetValue("Scaling", 0);
            // ScanlineOrdering and VideoStandard have no default, so a missing value throws and
            // GetOSSettings returns null.
            tmi.ScanLineOrdering = (ScanlineOrdering)(int)key.GetValue("ScanlineOrdering");

            tmi.VideoStandard = (uint)(int)key.GetValue("VideoStandard");

            return tmi;
        }

        /// <summary>
        /// 構成情報を軽く整形したもの、ベースとなる構成情報から、必要となる構成情報を取得
        /// </summary>
        internal static DisplayItem GenerateDisplayConfiguration(Topology topology, DisplayItem baseitem, IDisplayManager dm)
        {
            // A null or empty base item gives null.
            if (baseitem == null || baseitem.Count <= 0)
                return null;

            DisplayItem retval = null;

            // Only the first one or two base paths are used. Topologies without a case here, such
            // as External, give null. Clone and Extend also give null when the base item has fewer
            // than two paths.
            switch (topology)
            {
                case Topology.Internal:
                    retval = new DisplayItem();
                    retval.Add(baseitem[0].Clone());
                    retval[0].SourceID = 0;
                    retval.IsSourceResolution = false;
                    break;
                case Topology.Clone:
                    if (baseitem.Count > 1)
                    {
                        retval = new DisplayItem();
                        for (int i = 0; i < 2; i++)
                        {
                            retval.Add(baseitem[i].Clone());
                            // Both mirrored paths share source 0.
                            retval[i].SourceID = 0;
                        }
                        retval.IsSourceResolution = false;
                    }
                    break;
                case Topology.Extend:
                    if (baseitem.Count > 1)
                    {
                        retval = new DisplayItem();
                        uint tmppos = 0;
                        for (int i = 0; i < 2; i++)
                        {
                            retval.Add(baseitem[i].Clone());
                            // Each source takes its preferred mode's active size and starts where
                            // the previous source ends. Example: preferred widths 1920 then 1366
                            // place source 0 at x 0 and source 1 at x 1920, both at y 0.
                            var sm = dm.GetPreferredMode(baseitem[i]);
                            retval[i].SourceID = (uint)i;
                            retval[i].SourceMode.Position = new PointL((int)tmppos, 0);
                            retval[i].SourceMode.Width = sm.ActiveSize.X;
                            retval[i].SourceMode.Height = sm.ActiveSize.Y;
                            tmppos += sm.ActiveSize.X;
                        }
                        retval.IsSourceResolution = true;
                    }
                    break;
            }
            if (retval != null)
                DisplayItem.CalculateTopologyId(ref retval);
            return retval;
        }

        /// <summary>
        /// メインディスプレイかどうかの判定
        /// 現在はソースどうしを結合して2画面表示するとかはサポートしないので
        /// Position.X = 0　かつ Position.Y=0かどうかの判定
        /// </summary>
        public static bool IsMainDisplay(DisplayPathInfo path)
        {
            // A source at the origin counts as main. Several paths at (0,0), such as mirrored
            // ones, all return true.
            return path.SourceMode.Position.X == 0 && path.SourceMode.Position.Y == 0;
        }

        /// <summary>
        /// レジストリの値によって、設定動作を強制的に表示するかどうか
        /// </summary>
        public static bool IsForceShowConfiguration()
        {
            try
            {
                using (var lmkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\SOLVIMEX\DisplayUtility\Plugins\Solvimex.Display.Configuration", false))
                {
                    if (lmkey == null)
                        return false;

                    // A value that is not a 32-bit integer reads as null and gives false. A
                    // missing key or value, zero, a negative number and any exception while
                    // reading also give false.
                    int? force = lmkey.GetValue("ForceShow") as int?;
                    if (force.HasValue)
                    {
                        if (force.Value > 0)
                            return true;
                    }
                }
            }
            catch(Exception)
            {
            }

            return false;
        }
    }
}

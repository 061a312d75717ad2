/*
 * Drives display configuration through a native driver interface, falling back to simpler or
 * legacy paths when a native call cannot do the job. Private converters translate native
 * device-type codes, connector bit flags and topology codes to and from the generic
 * OutputTechnology and Topology enums. Path enumeration refreshes the target-to-device-type map,
 * builds one DisplayPathInfo per target, sorts them with the indexing comparer and passes them
 * through ItemConversion. Reading the current display later maps its result against the cached
 * path list through the same ItemConversion instance. Setting a display escalates from a full set
 * to a device-only set and, after failures, to the legacy implementation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Solvimex.Display.DataType;
using Solvimex.Display.Control.Legacy;

namespace Solvimex.Display.Control.Intel
{
    /// <summary>
    /// Displayの制御を行うクラス：INTEL専用
    /// このクラスはsingleton
    /// </summary>
    internal partial class DisplayDeviceIntel : DisplayDeviceBase 
    {
        // 純粋に、IDを知りたいだけ
        ItemConversion myconConversion = new ItemConversion();
        
        /// <summary>
        /// Maps each target ID (key) to its native device-type code (value); MappingUidDevType
        /// refills it before paths are enumerated, and GetUidByDevType searches it by value.
        /// </summary>
        private Dictionary<uint, uint> UidDevType =
            new Dictionary<uint, uint>();

        private bool isDPHDMIDock = false;
        private bool isDVIDock = false;

        public static DisplayDeviceIntel Instance = null;

        /********************
        NativeのDevTypeをGenericのOutputTechnologyに変換
         ********************/
        private OutputTechnology ConvDevTypeToGeneric(uint d)
        {
            OutputTechnology re;

            // Sequential native device-type codes, as stored in UidDevType values; 6, 0 and
            // anything above 7 give Unknown, so 5 gives HDMI while 6 gives Unknown.
            switch (d)
            {
                case 1:
                    re = OutputTechnology.HD15;
                    break;
                case 2:
                    re = OutputTechnology.INTERNAL;
                    break;
                case 3:
                    re = OutputTechnology.DVI;
                    break;
                case 4:
                    re = OutputTechnology.SVIDEO;
                    break;
                case 5:
                    re = OutputTechnology.HDMI;
                    break;
                case 7:
                    re = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    break;
                default:
                    re = OutputTechnology.Unknown;
                    break;
            }

            return re;
        }

        /********************
        Intelのnを、Genericのd_fnに変換
         ********************/
        private OutputTechnology ConvDevToGeneric(int d)
        {
            OutputTechnology re;

            // Single-bit connector flags rather than sequential codes, so 0x8 gives HDMI here
            // while HDMI is 5 in ConvDevTypeToGeneric; a value with two bits set, such as 0x6,
            // matches no case and gives Unknown.
            switch (d)
            {
                case 0x1:
                    re = OutputTechnology.HD15;
                    break;
                case 0x2:
                    re = OutputTechnology.INTERNAL;
                    break;
                case 0x4:
                    re = OutputTechnology.DVI;
                    break;
                case 0x8:
                    re = OutputTechnology.HDMI;
                    break;
                case 0x10:
                    re = OutputTechnology.SVIDEO;
                    break;
                case 0x20:
                    re = OutputTechnology.COMPOSITE_VIDEO;
                    break;
                case 0x40:
                    re = OutputTechnology.COMPONENT_VIDEO;
                    break;
                case 0x80:
                    re = OutputTechnology.SDTVDONGLE;
                    break;
                case 0x100:
                    re = OutputTechnology.DISPLAYPORT_EXTERNAL;
                    break;
                case 0x200:
                    re = OutputTechnology.DISPLAYPORT_EMBEDDED;
                    break;
                default:
                    re = OutputTechnology.Unknown;
                    break;
            }

            return re;
        }

        /********************
        GenericのOutputTechnologyを整数に変換
         ********************/
        private int ConvDevToIntel(OutputTechnology d)
        {
            int re;

            // Reverse of ConvDevToGeneric with extra aliases: LVDS shares 0x2 with INTERNAL and
            // D_JPN shares 0x40 with COMPONENT_VIDEO, so converting back yields INTERNAL or
            // COMPONENT_VIDEO; any unlisted value, Unknown included, gives -1, which is not a
            // valid flag.
            switch (d)
            {
                case OutputTechnology.HD15:
                    re = 0x1;
                    break;
                case OutputTechnology.INTERNAL:
                    re = 0x2;
                    break;
                case OutputTechnology.DVI:
                    re = 0x4;
                    break;
                case OutputTechnology.SVIDEO:
                    re = 0x10;
                    break;
                case OutputTechnology.COMPOSITE_VIDEO:
                    re = 0x20;
                    break;
                case OutputTechnology.COMPONENT_VIDEO:
                    re = 0x40;
                    break;
                case OutputTechnology.HDMI:
                    re = 0x8;
                    break;
                case OutputTechnology.LVDS:
                    re = 0x2;
                    break;
                case OutputTechnology.D_JPN:
                    re = 0x40;
                    break;
                case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    re = 0x100;
                    break;
                case OutputTechnology.DISPLAYPORT_EMBEDDED:
                    re = 0x200;
                    break;
                case OutputTechnology.SDTVDONGLE:
                    re = 0x80;
                    break;
                default:
                    re = -1;  //error
                    break;
            }

            return re;
        }

        private Topology ConvTopologyToGeneric(uint d)
        {
            Topology re;

            // Native topology codes 1 to 5 map to Single, Twin, Clone, Zoom and Extend in that
            // order; 0 or anything above 5 gives Unknown.
            switch (d)
            {
                case 1:
                    re = Topology.Single;
                    break;
                case 2:
                    re = Topology.Twin;
                    break;
                case 3:
                    re = Topology.Clone;
                    break;
                case 4:
                    re = Topology.Zoom;
                    break;
                case 5:
                    re = Topology.Extend;
                    break;
                default:
                    re = Topology.Unknown;
                    break;
            }

            return re;
        }

        private uint ConvTopologyToIntel(Topology d)
        {
            uint re;

            // Single, Unknown and any other unlisted value all fall to code 1, so Unknown comes
            // back through ConvTopologyToGeneric as Single.
            switch (d)
            {
                case Topology.Extend:
                    re = 5;
                    break;
                case Topology.Twin:
                    re = 2;
                    break;
                case Topology.Clone:
                    re = 3;
                    break;
                case Topology.Zoom:
                    re = 4;
                    break;
                default:
                    re = 1;
                    break;
            }

            return re;
        }

        /***************************
         * Get Current DisplayDevice
         * **************************/
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode re;
            DisplayItem prev = null;

            // Returns before item is touched, so the caller's item keeps whatever it held.
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // GetCurrentAll...
            re = GetCurrentDisplayDeviceAll(ref item, ref flag);

            // 失敗したら...
            if (re == DisplayErrorCode.NotSupport)
            {
                // Only NotSupport triggers the device-only read; a Fail from the full read is
                // returned as is, while the native flag, topology and mapping below are still
                // applied to item.
                re = GetCurrentDisplayDeviceOnly(ref item, ref flag);
            }

            // 取得にはネイティブを使った
            item.IsUseNativeMethod = true;
            // Topologyを求める
            item.TopologyId = DisplayDeviceBase.CalcTopology(item);

            // A fresh DisplayItem is filled from the cached path list so ConvertByMapping can map
            // the current-display entries against the enumerated paths.
            prev = new DisplayItem();
            GetCachedAllDisplayPaths(ref prev);
            myconConversion.ConvertByMapping(ref item, prev);

            return re;
        }

        /**********************************
         * Set Current DisplayDevice 
         * ********************************/
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode re;
            Solvimex.Display.Control.Legacy.DisplayDeviceLegacy ddlob = null;

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Process for SouceResolution and TopologyID
            if ((item.IsSourceResolution == true) && (item.Count >0))
            {
                // For the GNME000010403
                // Try Set All.
                re = SetDisplayAll(item, ref flag);
                // Source resolution is supplied, so a full set is tried first; only NotSupport
                // drops to setting devices alone, and a Fail is returned without the legacy
                // fallback.
                if (re == DisplayErrorCode.NotSupport)
                {
                    re = SetDisplayDeviceOnly(item, ref flag);
                }
            }

            // Process for Don't use SouceResolution or TopologyID
            else
            {
                // Without source modes the device-only set goes first; the escalation below
                // happens only on Fail, so NotSupport from here is returned unchanged.
                re = SetDisplayDeviceOnly(item, ref flag);
                if (re == DisplayErrorCode.Fail)
                {
                    // Builds source modes from each target's preferred EDID mode at 32 bpp and
                    // lays them out left to right: for two Extend displays 1920 and 1280 wide,
                    // positions become (0,0) and (1920,0); for any other topology count stays 0
                    // and every source sits at (0,0).
                    uint count = 0;
                    for (int i = 0; i < item.Count; i++)
                    {
                        CallGetPreferredMode(item[i], ref item[i].TargetMode);
                        item[i].SourceMode.PixelFormat = ColorFormat._32bpp;
                        item[i].SourceMode.Width = item[i].TargetMode.ActiveSize.X;
                        item[i].SourceMode.Height = item[i].TargetMode.ActiveSize.Y;
                        item[i].RefreshRate = item[i].TargetMode.vSyncFreq;
                        PointL position1 = new PointL((int)count, 0);
                        item[i].SourceMode.Position = position1;
                        if (item.TopologyId == Topology.Extend)
                        {
                            count += item[i].SourceMode.Width;
                        }
                    }
                    // Retries as a full set now that every entry carries a source mode and
                    // position.
                    re = SetDisplayAll(item, ref flag);
                    if (re == DisplayErrorCode.Fail)
                    {
                        // Marks the item as carrying source resolution before handing it to the
                        // legacy implementation, which is created and disposed just for this call;
                        // the flag stays set on the caller's item afterwards.
                        item.IsSourceResolution = true;
                        using (ddlob = new Solvimex.Display.Control.Legacy.DisplayDeviceLegacy())
                        {
                            re = ddlob.CallSetCurrentDisplay(item, ref flag);
                        }
                    }
                }
            }

            return re;
        }

        /**********************************
         * SetCurrentDisplay test for GenericLibTest
         * ********************************/
        protected override DisplayErrorCode CallSetCurrentDisplayTest(Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }


        /********************
        Intel NativeからDevTypeと、IDのTargetIDのマッピングを得る：一番基本的なモノ
         ********************/
        private uint GetUidByDevType(uint id)
        {
            // Reverse lookup of UidDevType: returns the first target ID, in dictionary enumeration
            // order, whose device type equals id; 0 is returned when nothing matches.
            foreach (KeyValuePair<uint, uint> e in UidDevType)
            {
                if (id == e.Value)
                {
                    return e.Key;
                }
            }

            return 0;
        }

        /********************
        ディスプレイパス情報の取得
         ********************/
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            DisplayErrorCode re = DisplayErrorCode.Fail;
            DisplayPathInfo dpi;

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Refreshes the target-to-device-type map so the loop below reflects the current
            // native state.
            MappingUidDevType();

            foreach (KeyValuePair<uint, uint> e in UidDevType)
            {
                // Each mapped target becomes one entry with a fixed adapter path string, source ID
                // left at uint.MaxValue, the target marked available and the connector type
                // translated from the native device-type code; entries are appended to whatever
                // item already holds.
                dpi = new DisplayPathInfo();
                dpi.AdapterDevicePath = "Intel";
                dpi.TargetID = e.Key;             //出力器IDSRC
                dpi.SourceID = uint.MaxValue;     //出力器IDDEST
                dpi.IsTargetAvailable = true;
                dpi.OutputConnector = ConvDevTypeToGeneric(e.Value);
                item.Add(dpi);
            }

            // Success needs at least one entry in item, counting any it held beforehand; otherwise
            // Fail stays, yet sorting and conversion still run.
            if (item.Count > 0)
            {
                item.IsUseNativeMethod = true;
                re = DisplayErrorCode.Success;
            }

            //	列挙した出力器を自分自身のインスタンスメソッドで安定的に並び換える。
            item.Sort(GetComparerForIndexing());

            // Sorting happens first, so Convert sees the entries in comparer order.
            myconConversion.Convert(gpuType, ref item);

            return re;
        }
        /********************
        TargetModeInfoの取得
         ********************/
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // Succeeds only when a preferred mode can be derived from the path's EDID; otherwise
            // Fail.
            return (DisplayDeviceBase.GetPreferedModeFromEDID(GetEDID(path), ref mode)) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /********************
        CloneMonitorsCountを得る
         ********************/
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }


        /********************
        GammaRampの設定と取得
        ********************/
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            return SetGammaArray(path);
        }

        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            return GetGammaArray(ref path);
        }

        protected override DisplayErrorCode CallIsSupportedGammaRamp3D(ref bool issupported)
        {
            // Reports support without checking isSupported.
            issupported = true;
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// ソート用の比較クラスのインスタンスを生成します。
        /// </summary>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref System.Collections.Generic.IComparer<DisplayPathInfo> comparer)
        {
            if (!(isSupported))
            {
                return DisplayErrorCode.NotSupport;
            }

            // The comparer receives this adapter's isSupportGetDigitalDisplayPortInfo setting, so
            // path ordering depends on it; the other adapter class passes false here.
            comparer = new Solvimex.Display.Control.DisplayPathInfoComparer(this.isSupportGetDigitalDisplayPortInfo);
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!(isSupported))
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new Solvimex.Display.Control.DisplayPathInfoComparerForClone(this.isSupportGetDigitalDisplayPortInfo);
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            // Adds MonitorPower with OR so flags the caller already set are kept; there is no
            // isSupported check.
            support |= PowerControlFunction.MonitorPower;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// 有効なディスプレイデバイスがMobileDisplay／DisplayPortかを判定する
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIsLCDeDP()
        {
            RegistryKey rk = null;
            bool rv = false;
            DisplayItem item = null;
            bool isDetermined = false;
            List<byte> ledLst = null;
            object reg = null;


            try
            {
                // The answer is cached per user in the registry: a stored IsLCDeDP value decides
                // at once, and otherwise the key is created if missing and opened writable so the
                // probe result can be written back.
                rk = Registry.CurrentUser.OpenSubKey(@"Software\SOLVIMEX\DisplayConfig", true);
                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(@"Software\SOLVIMEX\DisplayConfig");
                }
                reg = rk.GetValue("IsLCDeDP");
                if (reg != null)
                {
                    // Any positive stored number means true; a stored value that is not an int
                    // makes the cast throw, which ends in the generic exception below.
                    rv = (((int)reg > 0) ? true : false);
                    isDetermined = true;
                }
                else
                {
                    item = GetCurrentDisplay();
                    if (item != null)
                    {
                        foreach (DisplayPathInfo dpi in item)
                        {
                            // Only the first INTERNAL connector is probed: a successful native AUX
                            // read of 16 bytes at address 0 counts as embedded DisplayPort and is
                            // stored as 1, a failed read as 0.
                            if (dpi.OutputConnector == OutputTechnology.INTERNAL)
                            {
                                ledLst = new List<byte>();
                                if (CallReadAUX(dpi, 0, 16, ref ledLst, AUXOpType.Native) == DisplayErrorCode.Success)
                                {
                                    rk.SetValue("IsLCDeDP", 1, RegistryValueKind.DWord);
                                    rv = true;
                                }
                                else
                                {
                                    rk.SetValue("IsLCDeDP", 0, RegistryValueKind.DWord);
                                    rv = false;
                                }
                                isDetermined = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every failure, registry or probe, surfaces as the same message with the original
                // exception dropped; the finally block still closes the key.
                throw new Exception("Cannot Get eDP Status");
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

            // Reached without a decision when the current display is null or has no INTERNAL
            // connector; nothing is cached then, so the next call probes again.
            if (!isDetermined)
            {
                throw new Exception("Cannot Get eDP Status");
            }
            return rv;
        }


        /// <summary>
        ///	非管理リソースの開放処理を行う。
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // dfr runs only on explicit disposal; base.Dispose sits in finally so it still runs if
            // dfr throws, and the finalizer path skips dfr entirely.
            if (disposing)
            {
                try
                {
                    this.dfr();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

    }
}

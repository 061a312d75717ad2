/*
 * Implements the display-control hooks for another adapter type, where only a few operations do
 * real work and most report NotSupport. Setting the current display tries a full set when source
 * resolution is given and drops to a device-only set on NotSupport. The preferred mode comes from
 * the path's EDID, and the multi-monitor count is fixed at 2. Native device-type codes are
 * translated to OutputTechnology, and a private helper reads EDID to fill the monitor identity
 * fields. Both comparers are built with false as their constructor flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.NVIDIA
{
    /// <summary>
    /// NVIDIAのStaticオブジェクト。 
    /// このクラスはsingleton
    /// </summary>
    internal partial class DisplayDeviceNVIDIA : DisplayDeviceBase
    {
        List<uint> ListGPUHandle;

        private const string NVSignature = "nv";

        ItemConversion myconConversion = new ItemConversion();




        /***************************
         * Set Current DisplayDevice
         * **************************/

        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            DisplayErrorCode re;

            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Same choice as the other adapter class but without further fallback: a Fail from
            // either set is returned as is, and without source resolution only the device-only set
            // is tried.
            if ((item.IsSourceResolution == true) && (item.Count > 0))
            {
                re = SetDisplayAll(item, ref flag);
                if (re == DisplayErrorCode.NotSupport)
                {
                    re = SetDisplayDeviceOnly(item, ref flag);
                }
            }
            else
            {
                re = SetDisplayDeviceOnly(item, ref flag);
            }
            return re;
        }


        protected override DisplayErrorCode CallSetCurrentDisplayTest(Solvimex.Display.DataType.DisplayItem item, ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // Succeeds only when a preferred mode can be derived from the EDID read for this path;
            // otherwise Fail.
            return (DisplayDeviceBase.GetPreferedModeFromEDID(GetEDID(path), ref mode)) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        // NVIDIAではサポートされていないのかlength > 2で読み出せないため未サポート
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        { return DisplayErrorCode.NotSupport; }

        // WriteI2Cまだ呼んでるかもしれないので未サポート
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        { return DisplayErrorCode.NotSupport; }

        /// <summary>
        /// AUX reads and writes both report NotSupport, so no DisplayPort auxiliary channel access
        /// goes through this class.
        /// </summary>
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        { return DisplayErrorCode.NotSupport; }

        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        { return DisplayErrorCode.NotSupport; }

        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            if (!(isSupported))
            {
                return DisplayErrorCode.NotSupport;
            }

            // Fixed at two without querying the attached monitors or GPU handles.
            count = 2;
            return DisplayErrorCode.Success;
        }

        /********************
        クローンできるモニタ数を取得でも非対応
         ********************/
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Gamma, 3D gamma and color calls all report NotSupport, including the 3D capability
        /// query, which leaves issupported as the caller passed it.
        /// </summary>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallIsSupportedGammaRamp3D(ref bool issupported)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetGammaRamp3D(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetGammaRamp3D(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetColor(Solvimex.Display.DataType.DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport; 
        }

        protected override DisplayErrorCode CallGetColor(ref Solvimex.Display.DataType.DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport; 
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

            // Passes false for the comparer flag, where the other adapter class passes its
            // isSupportGetDigitalDisplayPortInfo setting; the clone comparer below does the same.
            comparer = new Solvimex.Display.Control.DisplayPathInfoComparer(false);
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!(isSupported))
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new Solvimex.Display.Control.DisplayPathInfoComparerForClone(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// Power state get, set and capability queries all report NotSupport, so the values passed
        /// in by reference are left as they were.
        /// </summary>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            return DisplayErrorCode.NotSupport;
        }


        /// <summary>
        /// Convert DevType(NVIDIA) to OutputTechnology
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private OutputTechnology ConvDevTypeToGeneric(uint d)
        {
            // Several native codes share a connector: 0x10, 0x11, 0x13, 0x14, 0x16 and 0x17 all
            // give SVIDEO, while an unlisted code such as 0x12 gives Unknown; 0x0 is a real code
            // here and gives HD15.
            switch (d)
            {
                case 0x0:
                    return OutputTechnology.HD15;

                case 0x10:
                case 0x11:
                case 0x13:
                case 0x14:
                case 0x17:
                case 0x16:
                    return OutputTechnology.SVIDEO;

                case 0x40:
                    return OutputTechnology.INTERNAL;

                case 0x31:
                    return OutputTechnology.DVI;

                case 0x46:
                    return OutputTechnology.DISPLAYPORT_EXTERNAL;

                case 0x47:
                    return OutputTechnology.DISPLAYPORT_EMBEDDED;

                case 0x61:
                    return OutputTechnology.HDMI;

                default:
                    return OutputTechnology.Unknown;
            }
        }

        #region Private methods

        /// <summary>
        /// EDIDより、モニタ識別子である「マニファクチャ ID」「製品コード」「シリアル 番号」「週番（製造出荷時期）」「西暦年（製造出荷時期）」を取得します。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="tdn"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetTargetDeviceName(DisplayPathInfo path, ref Solvimex.Display.DataType.TargetDeviceName tdn)
        {
            List<byte> eb = null;
            bool re = false;

            // Any exception from the EDID read or the parse is swallowed and reported as false,
            // the same result as a failed EDID read.
            try
            {
                eb = new List<byte>();

                // ParseEDID runs only after a successful EDID read, and its result becomes the
                // return value.
                if (CallGetEDID(path, ref eb) == DisplayErrorCode.Success)
                {
                    re = DisplayDeviceBase.ParseEDID(eb.ToArray(), ref tdn);
                }
            }
            catch
            {
                // nop
            }
            finally
            {
                using (eb as IDisposable) { }
            }

            return re;
        }

        #endregion


        /// <summary>
        ///	非管理リソースの開放処理を行う。
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // dfs runs only on explicit disposal; base.Dispose sits in finally so it still runs if
            // dfs throws, and the finalizer path skips dfs entirely.
            if (disposing)
            {
                try
                {
                    this.dfs();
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

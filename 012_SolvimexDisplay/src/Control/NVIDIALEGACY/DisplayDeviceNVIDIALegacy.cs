using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Solvimex.Display.NativeAPIInterface;
using Solvimex.Display.DataType;
using Solvimex.Display.Control.NVIDIA;

namespace Solvimex.Display.Control.NVIDIALEGACY
{
    /// <summary>
    /// <para>Implementation class of NVIDIA DisplayDevice.</para>
    /// </summary>
    // Using
    // nvCpl.dll, nvcpl.dll
    // by Windows XP nView Desktop Manager C API
    internal partial class DisplayDeviceNVIDIALegacy : DisplayDeviceBase
    {
        /// <summary>
        /// <para><value="nv0" /></para>
        /// </summary>
        private const string NVSignature = "nv0";

        /// <summary>
        /// <para>library managing handle of nv API.</para>
        /// </summary>
        private IntPtr hNvCplLib;

        /// <summary>
        /// <para>Instance of nvIDIA driver(Vista, Win7)</para>
        /// </summary>
        private DisplayDeviceNVIDIA ddNVIDIA;

        /// <summary>
        /// <para>library manageing count.</para>
        /// </summary>
        private int referencLibCnt;

        /// <summary>
        /// <para>Set Preference of the Display Device (Implements CallSetCurrentDiaplay in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <param name="flag">for 1st or 2nd process.</param>
        /// <returns>success, error, fail</returns>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item,
                                                                  ref DisplayProcFlag flag)
        {
            // SetDisplayDeviceOnly is only method of this driver own.
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            DisplayErrorCode result;

            result = this.SetDisplayDeviceOnly(item, ref flag);

            // If resolution is applicable resolution,
            // return value is RequireNext

            if (result == DisplayErrorCode.Success)
            {
                result = item.IsSourceResolution ? DisplayErrorCode.RequireNext : result;
            }

            return result;
        }

        /// <summary>
        /// <para>Set Preference of the Display Device (Implements CallSetCurrentDiaplayTest in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item,
                                                                      ref DisplayProcFlag flag)
        {
            // Add NotSupport at 20120511
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Set primary display resolution (Implements CallSetPrimaryResolution in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get Monitor EDID via GPU (Implements CallGetEDID in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">target path item data.</param>
        /// <param name="edid">out buffer.</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path,
                                                      ref List<byte> edid)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            edid.AddRange(ddNVIDIA.GetEDID(path));
            return (edid.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get preferred  mode (Implements CallGetPreferredMode in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">target path item data.</param>
        /// <param name="mode">out a preferred mode for path.</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path,
                                                              ref TargetModeInfo mode)
        {
            return (DisplayDeviceBase.GetPreferedModeFromEDID(this.GetEDID(path), ref mode)
                    ? DisplayErrorCode.Success
                    : DisplayErrorCode.Fail);
        }

        /// <summary>
        /// <para>Read data via I2C (Implements CallReadI2C in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">target path item data.</param>
        /// <param name="address">address</param>
        /// <param name="subaddress">subaddress</param>
        /// <param name="length">read length</param>
        /// <param name="buffer">read buffer</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path,
                                                        uint address,
                                                        uint subaddress,
                                                        int length,
                                                        ref List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Write data via I2C (Implements CallWriteI2C in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">target path item data.</param>
        /// <param name="address">address</param>
        /// <param name="subaddress">subaddress</param>
        /// <param name="buffer">write buffer</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path,
                                                         uint address,
                                                         uint subaddress,
                                                         List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>ReadAUX (Implements CallReadAUX in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">target path item data.</param>
        /// <param name="address">read address</param>
        /// <param name="length">data length</param>
        /// <param name="buffer">read buffer</param>
        /// <param name="optype">operation type</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path,
                                                        uint address,
                                                        int length,
                                                        ref List<byte> buffer,
                                                        AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>WriteAUX (Implements CallWriteAUX in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">target path item data.</param>
        /// <param name="address">write address</param>
        /// <param name="buffer">write buffer</param>
        /// <param name="optype">operation type</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path,
                                                         uint address,
                                                         List<byte> buffer,
                                                         AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get supported the maximun number of combination of Multi-Monitor (Implements CallGetSupportedCloneMonitorsCount in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="count">count</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            count = 2; // Legacy supports at most only 2 monitor.
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get supported the maximun number of combination of Clone-Monitor (Implements CallGetSupportedMultiMonitorsCount in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="count">count</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get Gamma Ramp. (Implements CallGetGammaRamp in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        /// <returns>The error code indicating the GetGammaRampEx result.</returns>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get Gamma Ramp. (Implements CallGetGammaRamp in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        /// <returns>The error code indicating the GetGammaRampEx result.</returns>
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Is supported 3D Gamma Ramp? (Implements CallIsSupportedGammaRamp3D in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        /// <returns>The error code indicating the GetGammaRampEx result.</returns>
        protected override DisplayErrorCode CallIsSupportedGammaRamp3D(ref bool issupported)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Set 3D Gamma Ramp. (Implements CallSetGammaRamp3DEx in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        /// <returns>The error code indicating the GetGammaRampEx result.</returns>
        protected override DisplayErrorCode CallSetGammaRamp3D(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get 3D Gamma Ramp. (Implements CallGetGammaRamp3DEx in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        /// <returns>The error code indicating the GetGammaRampEx result.</returns>
        protected override DisplayErrorCode CallGetGammaRamp3D(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Set PBC gamma/ altering Gamma/ Contrast/ Brightness / Temperature color (Implements CallSetColor in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[in]display path information.</param>
        /// <returns>The error code indicating the result.</returns>
        protected override DisplayErrorCode CallSetColor(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get PBC gamma/ altering Gamma/ Contrast/ Brightness / Temperature color (Implements CallGetColor in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[in, out]display path information.</param>
        /// <returns>The error code indicating the result.</returns>
        protected override DisplayErrorCode CallGetColor(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Is need to call native API before? (Implements CallIsNeedNativeAPI in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="isenable">[out]is need to call native API? （true/false)</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

       /// <summary>
        /// <para>Get constructor IComparer of DisplayPathInfo. (Implements CallGetComparerForIndexing in DiplayDeviceBase.)</para>
       /// </summary>
       /// <param name="comparer">[out]comparer for DisplayPathInfo.</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            comparer = new DisplayPathInfoComparer(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get constructor IComparer of DisplayPathInfo. (Implements CallGetComparerForClone in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="comparer">[out]comparer for DisplayPathInfo.</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            comparer = new DisplayPathInfoComparerForClone(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get power capability and current control state. (Implements CallGetMonitorPowerState in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[in]DisplayPathInfo object.</param>
        /// <param name="capable">[out]power capability.</param>
        /// <param name="current">[out]current power state.</param>
        /// <returns>The result of the method.</returns>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path,
                                                                     ref PowerState capable,
                                                                     ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get power capability and current control state. (Implements CallGetMonitorPowerState in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[in]DisplayPathInfo object.</param>
        /// <param name="state">[in]monitor power control state.</param>
        /// <returns>The result of the method.</returns>
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path,
                                                                     PowerState state)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get power capability and current control state. (Implements CallGetMonitorPowerState in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="support">[in, out]power control capability.</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            return DisplayErrorCode.NotSupport;
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------

        /// <summary>
        /// <para>Release resources explicitly.</para>
        /// </summary>
        private void DisposeResources()
        {
            if (this.ddNVIDIA != null)
            {
                this.ddNVIDIA.Dispose();
                this.ddNVIDIA = null;
            }
            // Free Library. 
            if (isSupported && this.hNvCplLib != IntPtr.Zero)
            {
                nativeWindows.FreeLibrary(this.hNvCplLib);
                this.hNvCplLib = IntPtr.Zero;
            }
        }

        /// <summary>
        /// <para>Finalizer of this instance.</para>
        /// </summary>
        private void FinalizeResources()
        {
            // Free Library. 
            if (isSupported && this.hNvCplLib != IntPtr.Zero)
            {
                nativeWindows.FreeLibrary(this.hNvCplLib);
                this.hNvCplLib = IntPtr.Zero;
            }
        }

        /// <summary>
        /// <para>Get Target Device Name class members from DisplayDevice</para>
        /// <para>Generate TargetDeviceName object from EDID</para>
        /// </summary>
        /// <param name="path">target DisplayPathInfo</param>
        /// <param name="tdn">returning TargetDeviceName by reference</param>
        /// <returns>success : true, failed : false</returns>
        private bool GetTargetDeviceName(DisplayPathInfo path,
                                         ref TargetDeviceName tdn)
        {
            bool retBool = false;

            List<byte> edid = null;
            edid = new List<byte>();

            try
            {
                if (this.CallGetEDID(path, ref edid) == DisplayErrorCode.Success)
                {
                    retBool = DisplayDeviceBase.ParseEDID(edid.ToArray(), ref tdn);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IDisposable disposable = edid as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            return retBool;
        }

        //--------------------------------------------
        // private proprietary method (Non-Override)
        //--------------------------------------------
        /// <summary>
        /// <para>Keep parameter for nVNV API function from string variable that NVIDIA define for parameter.</para>
        /// </summary>
        /// <param name="dev">display device name</param>
        /// <param name="targetid">target device id of parsed value.</param>
        /// <param name="tech">output technology of parsed value.</param>
        /// <returns>success : true, failed : false</returns>
        private bool ParseDeviceStr(string dev,
                                    out int targetid,
                                    out OutputTechnology tech)
        {
            targetid = -1;
            tech = OutputTechnology.Unknown;

            if (dev.StartsWith("#"))
            {
                dev = dev.Remove(0, 1);
            }
            if (dev.StartsWith("-"))
            {
                dev = dev.Remove(0, 1);
            }

            if (dev.Length < 2)
                return false;

            if (dev.StartsWith("D"))
            {
                tech = OutputTechnology.DVI;
            }
            else if (dev.StartsWith("A"))
            {
                tech = OutputTechnology.HD15;
            }
            else
            {
                return false;
            }

            int targetPathIndex;
            targetPathIndex = Convert.ToInt32(dev[1]) - Convert.ToInt32('A');
            if (targetPathIndex < 0)
                return false;

            targetid = targetPathIndex;

            return true;
        }

        private void ConvertNvDisplayInfoToDisplayPathInfo(ref tagNVDISPLAYINFO displayInfo, ref DisplayPathInfo pathinfo)
        {
            int temprotation = (int)displayInfo.rotation;

            switch (temprotation) {
                default:
                    pathinfo.Rotation = Rotation.Rotate0;
                    break;
                case 90:
                    pathinfo.Rotation = Rotation.Rotate90;
                    break;
                case 180:
                    pathinfo.Rotation = Rotation.Rotate180;
                    break;
                case 270:
                    pathinfo.Rotation = Rotation.Rotate270;
                    break;
            }
            if ((displayInfo.flags & 0x08000000) != 0) {
                switch (((int)displayInfo.gpuscale) + 1) {
                    default:
                        pathinfo.Scaling = ScalingType.Unknown;
                        break;
                    case 0:
                        pathinfo.Scaling = ScalingType.Identity;
                        break;
                    case 2:
                        pathinfo.Scaling = ScalingType.Preferred;
                        break;
                    case 3:
                        pathinfo.Scaling = ScalingType.Stretched;
                        break;
                    case 4:
                        pathinfo.Scaling = ScalingType.Centered;
                        break;
                    case 6:
                        pathinfo.Scaling = ScalingType.AspectRatioCenterdMax;
                        break;
                }
            }

            Rational temp_freq = new Rational((uint)displayInfo.freq, (uint)1);
            pathinfo.RefreshRate = temp_freq;

            Region2D temprect = new Region2D((uint)displayInfo.activeWidth, (uint)displayInfo.activeHeight);
            Region2D tempvisibleResolution = new Region2D((uint)displayInfo.visibleWidth, (uint)displayInfo.visibleHeight);
            Rational temppixelAspectRatio = new Rational((uint)displayInfo.freq, (uint)1);
            Rational temprefreshRate = new Rational(1, 1);

            pathinfo.TargetMode = new TargetModeInfo(1,
                                                    temprefreshRate,
                                                    temppixelAspectRatio,
                                                    tempvisibleResolution,
                                                    temprect,
                                                    0,
                                                    ScanlineOrdering.Progressive);

            ColorFormat tempcolorformat = ColorFormat.Unknown;

            switch (displayInfo.depth)
            {
                case 8:
                    tempcolorformat = ColorFormat._8bpp;
                    break;
                case 16:
                    tempcolorformat = ColorFormat._16bpp;
                    break;
                case 24:
                    tempcolorformat = ColorFormat._24bpp;
                    break;
                default:
                    tempcolorformat = ColorFormat._32bpp;
                    break;
            }
            PointL temppoint = new PointL(displayInfo.x, displayInfo.y);
            pathinfo.SourceMode = new SourceModeInfo((uint)displayInfo.width,
                                                     (uint)displayInfo.height,
                                                     tempcolorformat,
                                                     temppoint);
        }
        /// <summary>
        /// <para>Set display.</para>
        /// </summary>
        /// <param name="item">in</param>
        /// <param name="flag">out</param>
        /// <returns></returns>
        private DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Free NVIDIA API Library.</para>
        /// </summary>
        private void FreeNvidiaLibrary()
        {
            if (--this.referencLibCnt <= 0)
            {
                if (hNvCplLib != IntPtr.Zero)
                {
                    nativeWindows.FreeLibrary(hNvCplLib);
                    hNvCplLib = IntPtr.Zero;
                }

                this.referencLibCnt = 0;
            }
        }

        /// <summary>
        /// <para>Finalizes resources.</para>
        /// </summary>
        /// <param name="disposing">releases manged and unmaneged resource when true, othewise unmaneged only.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    FinalizeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}

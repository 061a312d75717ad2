using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.Control;
using Solvimex.Display.Support;
using Microsoft.Win32;

namespace Solvimex.Display.Control.AMD
{
    /// <summary>
    /// Provides display control function by using AMD API ADL.
    /// </summary>
    partial class DisplayDeviceAMD : DisplayDevice
    {
        /// <summary>
        /// Handle of the loaded ADL library; it is reset to zero when the library is freed.
        /// </summary>
        IntPtr hADLApi;
        private const string AMDSignature = "AMD";
        #region Class member
        ItemConversion myconConversion;

        OSType NowOSType;
        #endregion

        #region Virtual methods

        /// <summary>
        /// Apply change display mode request.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            // On XP, the AMD call may be followed by a legacy API call so that the source
            // resolution also takes effect.
            DisplayErrorCode ret;

            // On XP, the change is also applied through the legacy API in addition to the AMD API.
            if (NowOSType == OSType.XP)
            {
                // A resolution that is not the source resolution is rounded before the first
                // attempt.
                if (!item.IsSourceResolution)
                {
                    // For a resolution round. 
                    DisplayItem chgitem = new DisplayItem(item);
                    RoundResolution(ref chgitem);

                    // Call an AMD API. 
                    ret = SetCurrentDisplay(chgitem, ref flag);
                    // The legacy call is made only when the AMD call succeeded and the rounded
                    // item is now a source resolution.
                    if (ret == DisplayErrorCode.Success && chgitem.IsSourceResolution)
                    {
                        // The force-native flag is cleared so the legacy call is not sent back to
                        // the native API.
                        flag &= (DisplayProcFlag)~(DisplayProcFlag.ForceOperationInNativeAPI);
                        // The legacy device is disposed right away, which frees its GDI library
                        // handle.
                        using (Legacy.DisplayDeviceLegacy d = new Legacy.DisplayDeviceLegacy())
                        {
                            d.CallSetCurrentDisplay(chgitem, ref flag);
                        }
                    }
                }
                else
                {
                    DisplayItem chgitem = new DisplayItem(item);

                    // Call an AMD API. 
                    ret = SetCurrentDisplay(chgitem, ref flag);
                    // A source resolution is tried unrounded first, and rounding is used only as a
                    // retry when that attempt returns Fail.
                    if (ret == DisplayErrorCode.Fail)
                    {
                        // For a resolution round. 
                        RoundResolution(ref chgitem);

                        // Call an AMD API. 
                        ret = SetCurrentDisplay(chgitem, ref flag);
                    }
                    if (ret == DisplayErrorCode.Success && chgitem.IsSourceResolution)
                    {
                        flag &= (DisplayProcFlag)~(DisplayProcFlag.ForceOperationInNativeAPI);
                        using (Legacy.DisplayDeviceLegacy d = new Legacy.DisplayDeviceLegacy())
                        {
                            d.CallSetCurrentDisplay(chgitem, ref flag);
                        }
                    }
                }
            }
            else
            {
                // Call an AMD API. 
                ret = SetCurrentDisplay(item, ref flag);
            }

            return ret;
        }

        /// <summary>
        /// Apply change primary display mode request.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Calls display driver API to retrieve preferred mode.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // The preferred mode is derived from the EDID; a parse failure is reported as Fail
            // rather than NotSupport.
            return GetPreferedModeFromEDID(GetEDID(path), ref mode) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// Read from display driver by using I2C protocol.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="address"></param>
        /// <param name="subaddress"></param>
        /// <param name="length"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Write into display driver by using I2C protocol.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="address"></param>
        /// <param name="subaddress"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Read from display driver by using AUX protocol.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="address"></param>
        /// <param name="length"></param>
        /// <param name="buffer"></param>
        /// <param name="optype"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Write into display driver by using AUX protocol.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="address"></param>
        /// <param name="buffer"></param>
        /// <param name="optype"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }

        // START 0001298: [Fn+F5] Use of the native API setting

        /// <summary>
        /// tool will sort display path to use order display driver. 
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref System.Collections.Generic.IComparer<Solvimex.Display.Type.DisplayPathInfo> comparer)
        {
            // Without a supported driver, the caller keeps its own ordering of the display paths.
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // The same argument, true, is passed to both comparers used by this device.
            comparer = new DisplayPathInfoComparer(true);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// tool will sort clone display path to use order display driver.
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForClone(ref System.Collections.Generic.IComparer<Solvimex.Display.Type.DisplayPathInfo> comparer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new DisplayPathInfoComparerForClone(true);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// Get display power.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="capable"></param>
        /// <param name="current"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetMonitorPowerState(Solvimex.Display.Type.DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }
        /// <summary>
        /// Check if display power api is supported
        /// </summary>
        /// <param name="support"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            // Not support it depending on a driver. 
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Power control is reported only when the ADL monitor power state setter was resolved.
            if (ADL_Display_MonitorPowerState_Set == null)
            {
                return DisplayErrorCode.NotSupport;
            }

            // The flag is ORed into support, so bits set by the caller are kept.
            support |= PowerControlFunction.MonitorPower;

            return DisplayErrorCode.Success;
        }
        // END 0001298: [Fn+F5] Use of the native API setting
        #endregion

        #region Local Function

        /// <summary>
        /// Unload AMD API Dlls.
        /// </summary>
        /// <returns></returns>
        bool FreeADLFunctions()
        {
            // Always returns false, whether or not a library was unloaded.
            IntPtr h = hADLApi;
            if (h != IntPtr.Zero)
            {
                NativeMethod.FreeLibrary(h);
                hADLApi = (IntPtr)0;
            }

            return false;
        }
        /// <summary>
        /// Convert local indexes to generic type that perform as HotKeyInfo.
        /// </summary>
        /// <param name="con">Digital Repeater</param>
        /// <param name="type">Target CLASS VALUE</param>
        /// <returns></returns>
        OutputTechnology ConvDevTypeToGeneric(uint con, uint type)
        {
            // The connector code takes priority; the target class is checked only when the
            // connector code matches none of these cases.
            switch (con)
            {
                case 1:
                    return OutputTechnology.HD15;
                case 2:
                case 3:
                    return OutputTechnology.DVI;
                case 4:
                case 5:
                case 6:
                case 7:
                case 12:
                case 13:
                case 14:
                    return OutputTechnology.SVIDEO;
                case 10:
                case 11:
                    return OutputTechnology.HDMI;
                case 15:
                    return OutputTechnology.DISPLAYPORT_EXTERNAL;
            }

            // Target class 2 maps to INTERNAL only when the connector code was unmatched.
            switch (type)
            {
                case 2:
                    return OutputTechnology.INTERNAL;
            }

            return OutputTechnology.Unknown;
        }

        #endregion

        #region IDisposable members
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure base disposal runs even if FreeADLFunctions throws.
                try
                {
                    FreeADLFunctions();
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
                    FreeADLFunctions();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;
using Solvimex.Display.NativeAPIInterface;
using Solvimex.Display.Control.Legacy;

namespace Solvimex.Display.Control.AMD
{
    /// <summary>
    /// <para>Implementation class of AMD.</para>
    /// </summary>
    internal partial class DisplayDeviceAMD : DisplayDeviceBase
    {
        //--------------------------------------------
        // hanlde
        //--------------------------------------------

        /// <summary>
        /// <para>library managing handle of ADL API.</para>
        /// </summary>
        private IntPtr hADLApi;

        // const
        /// <summary>
        /// <para>Signature of AMD.</para>
        /// </summary>
        private const string AMDSignature = "AMD";

        // preference management structure
        // API parameter
        private ItemConversion myconConversion;

        // OS type
        private OSType NowOSType;

        //--------------------------------------------
        // Override Member
        //--------------------------------------------

        /// <summary>
        /// <para>Set Preference of the Display Device (Implements CallSetCurrentDiaplay in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <returns>success, error, fail</returns>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item,
                                                                  ref DisplayProcFlag flag)
        {
            // Set Preference/
            DisplayErrorCode result;

            // Windows XP only
            if (NowOSType == OSType.XP)
            {
                // call legacy api if "multiple source", then call myself
                DisplayItem targetItem1 = null;
                DisplayDeviceLegacy ddNVLegacy = null;
                DisplayDeviceLegacy ddNVLegacy2 = null;

                // If multiple source
                if (!item.IsSourceResolution)
                {
                    targetItem1 = item.Clone();
                    RoundResolution(ref targetItem1);

                    result = this.SetCurrentDisplay(targetItem1, ref flag);

                    if (result == DisplayErrorCode.Success && targetItem1.IsSourceResolution)
                    {
                        flag = flag & ~DisplayProcFlag.ConfirmChangesDone;
                        using (ddNVLegacy = new DisplayDeviceLegacy())
                        {
                            ddNVLegacy.CallSetCurrentDisplay(targetItem1, ref flag);
                        }
                    }
                }
                // If single source
                else
                {
                    DisplayItem onlyItem = item.Clone();

                    result = this.SetCurrentDisplay(onlyItem, ref flag);

                    // retry, because a set operation are failed.
                    if (result == DisplayErrorCode.Fail)
                    {
                        RoundResolution(ref onlyItem);
                        result = this.SetCurrentDisplay(onlyItem, ref flag);
                    }

                    // call legacy api if the applied resolution is the source resolution
                    if (result == DisplayErrorCode.Success && onlyItem.IsSourceResolution)
                    {
                        flag = flag & ~DisplayProcFlag.ConfirmChangesDone;
                        using (ddNVLegacy2 = new DisplayDeviceLegacy())
                        {
                            ddNVLegacy2.CallSetCurrentDisplay(onlyItem, ref flag);
                        }
                    }
                }
            }
            else
            {
                result = this.SetCurrentDisplay(item, ref flag);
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
            // Add NotSupport at 20120511
            return DisplayErrorCode.NotSupport;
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
                    ? DisplayErrorCode.Success : DisplayErrorCode.Fail);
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
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            DisplayErrorCode result = DisplayErrorCode.Fail;

            try
            {
                int autoGammaDriverIndex = GetAdapterDevicePath(path.AdapterDevicePath, AMDSignature);

                result = SetRegamma(autoGammaDriverIndex, path);
            }
            catch (Exception)
            {
            }

            return result;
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
        /// <para>Set 3D Gamma Ramp. (Implements CallSetGammaRamp3D in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        /// <returns>The error code indicating the GetGammaRampEx result.</returns>
        protected override DisplayErrorCode CallSetGammaRamp3D(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get 3D Gamma Ramp. (Implements CallGetGammaRamp3D in DiplayDeviceBase.)</para>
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
        /// <para>Get constructor IComparer of DisplayPathInfo. (Implements CallGetComparerForIndexing in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="comparer">[out]comparer for DisplayPathInfo.</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            comparer = new DisplayPathInfoComparer(true);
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

            comparer = new DisplayPathInfoComparerForClone(true);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get power capability and current control state. (Implements CallGetMonitorPowerState in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[in]DisplayPathInfo object.</param>
        /// <param name="capable">[out]power capability.</param>
        /// <param name="current">[out]current power state.</param>
        /// <returns>The result of the method.</returns>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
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
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            if (ADL_Display_MonitorPowerState_Set == null)
                return DisplayErrorCode.NotSupport;

            support = support | PowerControlFunction.MonitorPower;
            return DisplayErrorCode.Success;
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------

        /// <summary>
        /// <para>Free the funcitons acquired from the AMD library.</para>
        /// </summary>
        /// <returns></returns>   
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FreeADLFunctions()
        {
            if (hADLApi != IntPtr.Zero)
            {
                nativeWindows.FreeLibrary(this.hADLApi);
                this.hADLApi = IntPtr.Zero;
            }

            return false;
        }

        /// <summary>
        /// <para>Transfer device type.</para>
        /// </summary>
        /// <param name="con">connection type of display device</param>
        /// <param name="type">control type of display device</param>
        /// <returns>device type</returns>
        private OutputTechnology ConvDevTypeToGeneric(uint con, uint type)
        {
            switch (con)
            {
                case (uint)Control.AMD.ADLDisplayConnectionType.VIDEO_CONNECTOR_TYPE_VGA:
                    return OutputTechnology.HD15;

                case (uint)Control.AMD.ADLDisplayConnectionType.DVID:
                case (uint)Control.AMD.ADLDisplayConnectionType.DVII:
                    return OutputTechnology.DVI;

                case (uint)Control.AMD.ADLDisplayConnectionType.Composite:
                case (uint)Control.AMD.ADLDisplayConnectionType.SVIDEO_CONNECTOR_TYPE_SVIDEO:
                case (uint)Control.AMD.ADLDisplayConnectionType.Component:
                case (uint)Control.AMD.ADLDisplayConnectionType.Component_SD:
                case (uint)Control.AMD.ADLDisplayConnectionType.Component_HD:
                case (uint)Control.AMD.ADLDisplayConnectionType.YPrPb:
                case (uint)Control.AMD.ADLDisplayConnectionType.SCART:
                    return OutputTechnology.SVIDEO;

                case (uint)Control.AMD.ADLDisplayConnectionType.HDMI:
                case (uint)Control.AMD.ADLDisplayConnectionType.HDMI2:
                    return OutputTechnology.HDMI;

                case (uint)Control.AMD.ADLDisplayConnectionType.DP:
                    return OutputTechnology.DISPLAYPORT_EXTERNAL;

                default:
                    ; break;

            }

            return (type == (int)Control.AMD.ADLDisplayControllerType.CONTROLLER_INT) ? OutputTechnology.INTERNAL : (OutputTechnology)(-1);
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

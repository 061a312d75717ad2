using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Solvimex.Display.NativeAPIInterface;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.Legacy
{
    /// <summary>
    /// <para>Implementation class of Legacy API.</para>
    /// </summary>
    internal partial class DisplayDeviceLegacy : DisplayDeviceBase
    {
        //--------------------------------------------
        // member variables.
        //--------------------------------------------
        /// <summary>
        /// <para>library managing handle of GDI API.</para>
        /// </summary>
        private IntPtr hGDIApi;

        //--------------------------------------------
        // Override Member
        //--------------------------------------------
        /// <summary>
        /// <para>Set Preference of the Display Device (Implements CallSetDisplayDeviceTest in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item,
                                                                      ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get all elements of display path information. (Implements CallGetAllDisplayPaths in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">[out]container of path/mode set</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Queries the available display devices. (Implements CallGetAvailableDisplays in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="queryMultiPath">is query multi display path</param>
        /// <param name="keys">display device keyword string</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath,
                                                                     ref List<String> keys)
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
            return DisplayErrorCode.NotSupport;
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
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>Get constructor IComparer of DisplayPathInfo. (Implements CallGetComparerForClone in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="comparer">[out]comparer for DisplayPathInfo.</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            return DisplayErrorCode.NotSupport;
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

        /// <summary>
        ///(Implements CallSetResolution in DiplayDeviceBase.)
        /// </summary>
        /// <param name="item"></param>
        /// <returns>success, error, fail or RequireNext</returns>
        protected override DisplayErrorCode CallSetResolution(DisplayItem item)
        {
            // Call this method before call "SetCurrentDisplay" for 2nd config set by legacy API.
            DisplayProcFlag flag = default(DisplayProcFlag); // init
            return CallSetCurrentDisplay(item, ref flag);
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------

        /// <summary>
        /// <para>Release resources explicitly.</para>
        /// </summary>
        private void DisposeResources()
        {
            // Free Library. 
            if (this.hGDIApi != IntPtr.Zero)
            {
                nativeWindows.FreeLibrary(this.hGDIApi);
                this.hGDIApi = IntPtr.Zero;
            }
        }

        /// <summary>
        /// <para>Finalizer of this instance.</para>
        /// </summary>
        private void FinalizeResources()
        {
            // Free Library. 
            if (this.hGDIApi != IntPtr.Zero)
            {
                nativeWindows.FreeLibrary(this.hGDIApi);
                this.hGDIApi = IntPtr.Zero;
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

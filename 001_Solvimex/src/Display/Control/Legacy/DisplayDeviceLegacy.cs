using System;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.Control;

namespace Solvimex.Display.Control.Legacy
{
    /// <summary>
    /// Provides display control function by using legacy API.
    /// </summary>
    class DisplayDeviceLegacy : DisplayDevice
    {
        /// <summary>
        /// Module handle for the legacy GDI library; zero means nothing is loaded, and
        /// FreeGDIAPIFunctions resets it to zero after unloading.
        /// </summary>
        IntPtr hGDIApi;

        /// <summary>
        /// Calculate indexes of clone display paths.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            // The legacy path cannot enumerate display paths, so callers get NotSupport and must
            // fall back to another device implementation.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Calculate indexes of clone display paths.
        /// </summary>
        /// <param name="queryMultiPath"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<string> keys)
        {
            // Returns NotSupport and leaves keys untouched, so a caller must not read keys unless
            // the result is Success.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Calls display driver API to retrieve Extended Display Identification Data.
        /// </summary>
        /// <param name="path">Adapter and target device</param>
        /// <param name="edid">bytes of EDID</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            // The edid list is left unchanged; callers need to check the result code before
            // parsing any bytes.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Calls display driver API to retrieve preferred mode.
        /// </summary>
        /// <param name="path">Adapter and target device</param>
        /// <param name="mode"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // The mode argument is left unchanged on NotSupport, so it still holds whatever the
            // caller passed in.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Read from display driver by using I2C protocol.
        /// </summary>
        /// <param name="path">Adapter and target device</param>
        /// <param name="address">SlaveAddress</param>
        /// <param name="subaddress">RegisterAddress</param>
        /// <param name="length">Number of read data</param>
        /// <param name="buffer">Read data</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        {
            // I2C access is not available through this path; buffer is never filled here.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Write into display driver by using I2C protocol.
        /// </summary>
        /// <param name="path">Adapter and target device</param>
        /// <param name="address">SlaveAddress</param>
        /// <param name="subaddress">RegisterAddress</param>
        /// <param name="buffer">Write data</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        {
            // Writes are refused without touching the device, so nothing is sent to the display.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Read from display driver by using AUX protocol.
        /// </summary>
        /// <param name="path">Adapter and target device</param>
        /// <param name="address">I2C SlaveAddress if optype is I2C</param>
        /// <param name="length">Number of read data</param>
        /// <param name="buffer">Read data</param>
        /// <param name="optype">Discriminating I2C write and AUX write</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        {
            // AUX reads are refused for every optype, both I2C-over-AUX and native AUX.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Write into display driver by using AUX protocol.
        /// </summary>
        /// <param name="path">Adapter and target device</param>
        /// <param name="address">I2C SlaveAddress if optype is I2C</param>
        /// <param name="buffer">Write data</param>
        /// <param name="optype">Discriminating I2C write and AUX write</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Calls display driver API to retrieve count of supported multi monitors.
        /// </summary>
        /// <param name="count">count of supported multi monitors</param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Calls display driver API to get gamma ramp.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetGammaRamp(ref Solvimex.Display.Type.DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        // START 0001298: [Fn+F5] Use of the native API setting
        /// <summary>
        /// Calls display driver API to Get Is Need Chagne to Use Native API.
        /// </summary>
        /// <param name="isenable"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            // isenable is left unchanged here, so it keeps the caller's default value.
            return DisplayErrorCode.NotSupport;
        }
        // END 0001298: [Fn+F5] Use of the native API setting

        /// <summary>
        /// tool will sort display path with comparer that has been retrived from display driver.
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref System.Collections.Generic.IComparer<Solvimex.Display.Type.DisplayPathInfo> comparer)
        {
            // comparer is left unchanged, so callers keep their own ordering for the display
            // paths.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// tool will sort display path with comparer that has been retrived from display driver.
        /// </summary>
        /// <param name="comparer"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallGetComparerForClone(ref System.Collections.Generic.IComparer<Solvimex.Display.Type.DisplayPathInfo> comparer)
        {
            // As with indexing, no driver-specific clone ordering is offered by this path.
            return DisplayErrorCode.NotSupport;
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
            // Both capable and current keep the caller's values when NotSupport is returned.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Set display power.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        protected override DisplayErrorCode CallSetMonitorPowerState(Solvimex.Display.Type.DisplayPathInfo path, PowerState state)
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
            // support is not modified, so no power control bit is reported by this path.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// Unloads the GDI library once; clearing the handle makes repeated calls a no-op.
        /// </summary>
        void FreeGDIAPIFunctions()
        {
            // Working on a local copy means the field is cleared only after FreeLibrary has been
            // called.
            IntPtr h = hGDIApi;
            if (h != IntPtr.Zero)
            {
                NativeMethod.FreeLibrary(h);
                hGDIApi = (IntPtr)0;
            }
        }

        #region IDisposable members
        /// <summary>
        /// Both branches free the native library, because the module handle is unmanaged and must
        /// be released even from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the base class is disposed even if unloading
                // throws.
                try
                {
                    FreeGDIAPIFunctions();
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
                    FreeGDIAPIFunctions();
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

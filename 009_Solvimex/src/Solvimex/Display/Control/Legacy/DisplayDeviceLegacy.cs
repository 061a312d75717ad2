/*
 * Provides a GDI-backed display device that supports little beyond setting the current display:
 * nearly every capability override here returns NotSupport, and CallSetResolution funnels into
 * CallSetCurrentDisplay. The AMD device creates short-lived instances of this class on Windows XP
 * and disposes them right after one set call. The class holds one module handle, hGDIApi, which
 * both disposal paths release and zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.Legacy {
    internal partial class DisplayDeviceLegacy : DisplayDeviceBase {
        /// <summary>
        /// Module handle where IntPtr.Zero means nothing is held; both release helpers leave it at
        /// zero, so a repeated release does nothing.
        /// </summary>
        private IntPtr hGDIApi;

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Every override from here through CallGetSupportedPowerControlFunction reports NotSupport
        /// unconditionally. This covers path and EDID queries, preferred modes, I2C and AUX access,
        /// monitor counts, 3D gamma, color, the native-API check, comparers and monitor power.
        /// </summary>
        protected override DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item, ref DisplayProcFlag flag) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath,
                                                                     ref List<String> keys) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path,
                                                        ref List<Byte> edid) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path,
                                                                 ref TargetModeInfo mode) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path,
                                                        uint address,
                                                        uint subaddress,
                                                        int length,
                                                        ref List<Byte> buffer) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path,
                                                         uint address,
                                                         uint subaddress,
                                                         List<Byte> buffer) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path,
                                                        uint address,
                                                        int length,
                                                        ref List<Byte> buffer,
                                                        AUXOpType optype) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path,
                                                         uint address,
                                                         List<Byte> buffer,
                                                         AUXOpType optype) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallIsSupportedGammaRamp3D(ref Boolean issupported) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetGammaRamp3D(DisplayPathInfo path) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetGammaRamp3D(ref DisplayPathInfo path) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetColor(DisplayPathInfo path) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetColor(ref DisplayPathInfo path) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref Boolean isenable) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path,
                                                                     ref PowerState capable,
                                                                     ref PowerState current) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path,
                                                                     PowerState state) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support) {
            return DisplayErrorCode.NotSupport;
        }
        /// <summary>
        /// Sets the resolution through CallSetCurrentDisplay with a flag starting at its default
        /// value, so no caller flags take part and any flag changes made during the call are
        /// discarded; the set call's status is returned as is.
        /// </summary>
        protected override DisplayErrorCode CallSetResolution(DisplayItem item) {
            DisplayProcFlag tempFlag = new DisplayProcFlag();
            DisplayErrorCode temp = this.CallSetCurrentDisplay(item, ref tempFlag);

            return temp;
        }
        /// <summary>
        /// Releases the module during explicit disposal; zeroing the handle afterwards keeps a
        /// second call from freeing it again.
        /// </summary>
        private void FreeGDIApi()
        {
            if (this.hGDIApi != IntPtr.Zero) {
                FreeLibrary(this.hGDIApi);
                this.hGDIApi = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Finalizer-path release that does the same check, free and reset as FreeGDIApi, touching
        /// only the handle.
        /// </summary>
        private void FinalizeGDIApi()
        {
            if (this.hGDIApi != IntPtr.Zero) {
                FreeLibrary(this.hGDIApi);
                this.hGDIApi = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Explicit disposal uses FreeGDIApi and finalization uses FinalizeGDIApi; the finally
        /// blocks make sure base.Dispose runs with the matching argument even if the release
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    this.FreeGDIApi();
                } finally {
                    base.Dispose(true);
                }
            } else {
                try {
                    this.FinalizeGDIApi();
                } finally {
                    base.Dispose(false);
                }
            }
        }
    }
}

/*
 * Drives an NVIDIA adapter through a library handle, hNvCplLib, while taking EDID reads from a
 * DisplayDeviceNVIDIA instance. Setting the display goes through SetDisplayDeviceOnly and reports
 * RequireNext instead of Success when the item asks for source resolution. Preferred modes and
 * target names are derived from the forwarded EDID. Supported features answer only when
 * isSupported holds, reporting two multi-monitor targets and comparers built with false; the rest
 * return NotSupport. Disposal releases the handle when isSupported is true, and FreeNvidiaLibrary
 * offers a reference-counted release over referencLibCnt.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.Control.NVIDIA;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control.NVIDIALEGACY {
    internal class DisplayDeviceNVIDIALegacy : DisplayDeviceBase {
        private const String NVSignature = "nv0";
        /// <summary>
        /// Library handle where IntPtr.Zero means released; every release helper restores zero
        /// after FreeLibrary.
        /// </summary>
        private IntPtr hNvCplLib;
        /// <summary>
        /// Target of the EDID forwarding in CallGetEDID; it must be assigned before an EDID query
        /// runs while isSupported is true, or that call throws.
        /// </summary>
        private DisplayDeviceNVIDIA ddNVIDIA;
        /// <summary>
        /// Count of outstanding users of hNvCplLib; FreeNvidiaLibrary decrements it, and only the
        /// release that brings it to zero or below frees the module.
        /// </summary>
        private int referencLibCnt;

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Any result other than Success passes through unchanged, and Success becomes RequireNext
        /// when item.IsSourceResolution is set, so a caller sees Success only for items that do not
        /// ask for source resolution.
        /// </summary>
        protected override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag) {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            DisplayErrorCode ret = this.SetDisplayDeviceOnly(item, ref flag);

            if (DisplayErrorCode.Success == ret
                && item.IsSourceResolution) {
                return DisplayErrorCode.RequireNext;
            }
            return ret;
        }
        protected override DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item, ref DisplayProcFlag flag) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item) {
            return DisplayErrorCode.NotSupport;
        }
        /// <summary>
        /// Delegates straight to ddNVIDIA, so both the EDID bytes and the status come from the
        /// NVIDIA device.
        /// </summary>
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<Byte> edid) {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            return ddNVIDIA.CallGetEDID(path, ref edid);
        }
        /// <summary>
        /// Has no isSupported check of its own; it succeeds only when the EDID from GetEDID parses
        /// into a preferred mode and returns Fail otherwise.
        /// </summary>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path,
                                                                 ref TargetModeInfo mode) {
            if (!GetPreferedModeFromEDID(this.GetEDID(path), ref mode)) {
                return DisplayErrorCode.Fail;
            }
            return DisplayErrorCode.Success;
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
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            // A fixed count whenever isSupported holds; no hardware is queried.
            count = 2;
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path) {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path) {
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
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            // Both comparers are created with false, unlike the AMD device's true, and only when
            // isSupported holds.
            comparer = new DisplayPathInfoComparer(false);
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer) {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            comparer = new DisplayPathInfoComparerForClone(false);
            return DisplayErrorCode.Success;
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
        private void FreeLibNVSDK()
        {
            // With isSupported false the handle is left untouched.
            if (this.isSupported) {
                if (this.hNvCplLib != IntPtr.Zero) {
                    FreeLibrary(this.hNvCplLib);
                    this.hNvCplLib = IntPtr.Zero;
                }
            }
        }
        private void FinalizeLibNVSDK()
        {
            // Finalizer-path counterpart of FreeLibNVSDK with the same isSupported and zero-handle
            // guards.
            if (this.isSupported) {
                if (this.hNvCplLib != IntPtr.Zero) {
                    FreeLibrary(this.hNvCplLib);
                    this.hNvCplLib = IntPtr.Zero;
                }
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private bool GetTargetDeviceName(DisplayPathInfo path, ref TargetDeviceName tdn) {
            List<Byte> tempVector = null;
            tempVector = new List<byte>();
            bool flag = false;

            try {
                if (DisplayErrorCode.Success == this.CallGetEDID(path, ref tempVector))
                {
                    if (ParseEDID(tempVector.ToArray(), ref tdn))
                    {
                        flag = true;
                    }
                }
            } catch (Exception) {
            }
            return flag;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ParseDeviceStr(String dev, ref Int32 targetid, ref OutputTechnology tech) {
            targetid = -1;
            tech = OutputTechnology.Unknown;

            if (dev.StartsWith("#")) {
                dev = dev.Remove(0, 1);
            }
            if (dev.StartsWith("-")) {
                dev = dev.Remove(0, 1);
            }
            if (dev.Length < 2) {
                return false;
            }

            if (dev.StartsWith("D")) {
                tech = OutputTechnology.DISPLAYPORT_EXTERNAL;
            } else if (dev.StartsWith("A"))
            {
                tech = OutputTechnology.HD15;
            } else {
                return false;
            }

            int tempid = System.Convert.ToInt32(dev[1]) - System.Convert.ToInt32('A');
            if (tempid < 0) {
                return false;
            }
            targetid = tempid;
            return true;
        }
        private DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag) {
            return DisplayErrorCode.NotSupport;
        }

		/// <summary>
		/// FreeLibrary
		/// </summary>
		private void FreeNvidiaLibrary()
		{
			// For example, from 2 the first call leaves 1 and keeps the handle, and the second
			// reaches 0 and frees it. A further call goes to -1, finds the zero handle and resets
			// the count to 0.
			int referencLibCntLocalCopy = this.referencLibCnt - 1;
			this.referencLibCnt = referencLibCntLocalCopy;

			//All usage has ended, unload from the process
			if (referencLibCntLocalCopy <= 0)
			{
                if (this.hNvCplLib != IntPtr.Zero)
                {
                    FreeLibrary(this.hNvCplLib);
                    this.hNvCplLib = IntPtr.Zero;
                }
				this.referencLibCnt = 0;
			}
		}

        /// <summary>
        /// Explicit disposal uses FreeLibNVSDK and finalization uses FinalizeLibNVSDK, both gated
        /// on isSupported; the finally blocks still run base.Dispose with the matching argument if
        /// the release throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    this.FreeLibNVSDK();
                } finally {
                    base.Dispose(true);
                }
            } else {
                try {
                    this.FinalizeLibNVSDK();
                } finally {
                    base.Dispose(false);
                }
            }
        }
    }
}

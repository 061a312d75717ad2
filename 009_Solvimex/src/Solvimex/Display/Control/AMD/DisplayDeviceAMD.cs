/*
 * Adapts display-mode setting and queries to an AMD adapter, with ADL-backed checks guarded by
 * isSupported and a library handle freed on dispose. Mode setting is the only involved path. On
 * Windows XP a clone of the requested item is set through this class, possibly after
 * RoundResolution. When the resulting item reports IsSourceResolution, the same clone is also
 * passed to a temporary DisplayDeviceLegacy with SystemRoundResolution cleared from the flags.
 * Preferred modes come from EDID; comparers and the monitor-power capability are reported only
 * when isSupported holds, and most other capability overrides return NotSupport.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.Control.Legacy;
using Solvimex.Display.DataType;
using Solvimex.Display.Utility;

namespace Solvimex.Display.Control.AMD
{
    internal partial class DisplayDeviceAMD : DisplayDeviceBase
    {
		/// <summary>
		/// Module handle released through FreeLibrary and reset to IntPtr.Zero by FreeADLFunctions,
		/// so a second release finds zero and does nothing.
		/// </summary>
		private IntPtr hADLApi;
		/// <summary>
		/// Passed along with the adapter device path to GetAdapterDevicePath when setting the gamma
		/// ramp.
		/// </summary>
		private const String AMDSignature = "AMD";
		private ItemConversion myconConversion;
        /// <summary>
        /// Selects the mode-setting strategy in CallSetCurrentDisplay: only OSType.XP takes the
        /// clone, round and legacy route, and every other value sets the caller's item directly.
        /// </summary>
        private OSType NowOSType;

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Returns the status of this class's SetCurrentDisplay call only; the status of any legacy
        /// follow-up call is not folded into it, while flag changes made along the way reach the
        /// caller through the ref parameter.
        /// </summary>
        protected override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item,
                                                                  ref DisplayProcFlag flag)
        {
            DisplayErrorCode tempResult;
            DisplayItem tempItem = null;
            DisplayItem tempItem2 = null;
            Solvimex.Display.Control.Legacy.DisplayDeviceLegacy tempLegacy = null;
            Solvimex.Display.Control.Legacy.DisplayDeviceLegacy tempLegacy2 = null;

            if (NowOSType == OSType.XP)
            {
                if (!item.IsSourceResolution)
                {
                    // Works on a clone so RoundResolution, which takes its argument by ref, is
                    // applied to a copy rather than to the caller's item.
                    tempItem = ((DisplayItem)item.Clone());
                    RoundResolution(ref tempItem);

                    tempResult = this.SetCurrentDisplay(tempItem, ref flag);

                    // The legacy step runs only after a successful set whose rounded item now
                    // reports IsSourceResolution; on any other outcome no legacy device is
                    // created.
                    if (tempResult == DisplayErrorCode.Success && tempItem.IsSourceResolution) {
                        // Clears only the SystemRoundResolution bit and leaves other bits intact;
                        // a flag holding SystemRoundResolution plus one other bit keeps just the
                        // other bit before the legacy call sees it.
                        flag &= unchecked((~DisplayProcFlag.SystemRoundResolution));
                        tempLegacy = new Solvimex.Display.Control.Legacy.DisplayDeviceLegacy();
                        // The finally block disposes the temporary legacy device even if its
                        // CallSetCurrentDisplay throws.
                        try
                        {
                            tempLegacy.CallSetCurrentDisplay(tempItem, ref flag);
                        }
                        finally
                        {
                            ((IDisposable)tempLegacy).Dispose();
                        }
                    }
                }
                else
                {
                    // Source-resolution request: the unrounded clone is tried first, as is.
                    tempItem2 = ((DisplayItem)item.Clone());
                    tempResult = this.SetCurrentDisplay(tempItem2, ref flag);

                    // Only a Fail result triggers the rounded retry; NotSupport or any other code
                    // goes on without rounding.
                    if (tempResult == DisplayErrorCode.Fail)
                    {
                        RoundResolution(ref tempItem2);
                        tempResult = this.SetCurrentDisplay(tempItem2, ref flag);
                    }

                    // Same legacy follow-up as in the branch above, applied to tempItem2, which is
                    // rounded here only if the retry ran.
                    if (tempResult == DisplayErrorCode.Success && tempItem2.IsSourceResolution)
                    {
                        flag &= unchecked((~DisplayProcFlag.SystemRoundResolution));
                        tempLegacy2 = new Solvimex.Display.Control.Legacy.DisplayDeviceLegacy();
                        try
                        {
                            tempLegacy2.CallSetCurrentDisplay(tempItem2, ref flag);
                        }
                        finally
                        {
                            ((IDisposable)tempLegacy2).Dispose();
                        }
                    }
                }
            }
            else
            {
                // Outside XP the caller's own item is passed on without cloning or rounding.
                tempResult = this.SetCurrentDisplay(item, ref flag);
            }
			return tempResult;
        }
        protected override DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item, ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            return DisplayErrorCode.NotSupport;
        }
        /// <summary>
        /// Succeeds only when the EDID read through GetEDID parses into a preferred mode; a parse
        /// failure maps to Fail.
        /// </summary>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            if (!GetPreferedModeFromEDID(GetEDID(path), ref mode))
            {
                return DisplayErrorCode.Fail;
            }
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            DisplayErrorCode result = DisplayErrorCode.Fail;

            try {
                // Result becomes Success once GetAdapterDevicePath returns without throwing; any
                // exception is swallowed and leaves Fail.
                int num = GetAdapterDevicePath(path.AdapterDevicePath, AMDSignature);
                result = DisplayErrorCode.Success;
            } catch (Exception) {
            }
            return result;
        }
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallIsSupportedGammaRamp3D(ref Boolean issupported)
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
        protected override DisplayErrorCode CallSetColor(DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            // Only reached when isSupported holds; otherwise comparer is left untouched and
            // NotSupport is returned.
            comparer = new DisplayPathInfoComparer(true);
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }
            comparer = new DisplayPathInfoComparerForClone(true);
            return DisplayErrorCode.Success;
        }
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path,
                                                                     ref PowerState capable,
                                                                     ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            if (!isSupported) {
                return DisplayErrorCode.NotSupport;
            }

            // Both isSupported and a non-null ADL_Display_MonitorPowerState_Set are required; if
            // either check fails, support is returned unchanged.
            if (ADL_Display_MonitorPowerState_Set == null) {
                return DisplayErrorCode.NotSupport;
            }
            // ORs the bit in, so capabilities the caller already set in support are kept.
            support |= PowerControlFunction.MonitorPower;

            return DisplayErrorCode.Success;
        }
        /// <summary>
        /// Frees the module at most once per loaded handle and returns false on every path,
        /// including after a successful release.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FreeADLFunctions()
        {
            if (this.hADLApi != IntPtr.Zero) {
                FreeLibrary(this.hADLApi);
                this.hADLApi = IntPtr.Zero;
            }
            return false;
        }
        /// <summary>
        /// Maps the first code to a connector kind. Codes not listed, such as 8 or 9, fall through
        /// to the second code, where 2 gives DISPLAYPORT_INTERNAL and anything else Unknown. For
        /// example, (15, 2) yields DISPLAYPORT_EXTERNAL because the first code wins, while (9, 2)
        /// yields DISPLAYPORT_INTERNAL.
        /// </summary>
        private OutputTechnology ConvDevTypeToGeneric(uint con, uint type)
        {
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
            return type == 2 ? OutputTechnology.DISPLAYPORT_INTERNAL : OutputTechnology.Unknown;
        }
        /// <summary>
        /// Explicit disposal calls ReleaseADL and finalization calls FinalizeADL; in both cases the
        /// finally block makes sure base disposal still runs if the release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseADL();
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
                    this.FinalizeADL();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}

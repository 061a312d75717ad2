/*
 * Provides the older-driver variant of the same display-control hooks, declining most of them with
 * NotSupport and forwarding EDID reads to a held instance of the newer vendor device class. It
 * owns a native library handle with a reference count. FreeNvidiaLibrary releases the handle once
 * the count drops to zero, while the Dispose path frees it directly on both explicit disposal and
 * finalization. Setting a display always goes through the device-only path. Device strings naming
 * a connector are parsed into a target index and an output technology.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;

namespace Solvimex.Display.Control.NVIDIALEGACY
{
    internal partial class DisplayDeviceNVIDIALegacy : DisplayDevice
    {
        private const String NVSignature = "nv0";
        /// <summary>
        /// Native module handle; it is freed through Module1.FreeLibrary and then set to null, so a
        /// later release skips it.
        /// </summary>
        private unsafe HINSTANCE__ * hNvCplLib;
        /// <summary>
        /// Receives the EDID reads forwarded by CallGetEDID, which dereferences it whenever
        /// isSupported is true.
        /// </summary>
        private NVIDIA.DisplayDeviceNVIDIA ddNVIDIA;
        /// <summary>
        /// Reference count for hNvCplLib, decremented by FreeNvidiaLibrary.
        /// </summary>
        private int referencLibCnt;


        /// <summary>
        /// CallSetCurrentDisplay
        /// </summary>
        protected override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!isSupported) { return DisplayErrorCode.NotSupport; }

            // Only the device-only path is used here; SetDisplayAll in this class returns
            // NotSupport in any case.
            DisplayErrorCode retval = SetDisplayDeviceOnly(item, ref flag);
            if (retval == DisplayErrorCode.Success)
            {
                // A successful call on an item that asks for source resolution is reported as
                // RequireNext instead of Success; failures, and items that do not ask for source
                // resolution, pass through unchanged.
                retval = (item.IsSourceResolution) ? DisplayErrorCode.RequireNext : retval;
            }

            return retval;
        }

        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item) { return DisplayErrorCode.NotSupport; }

        /// <summary>
        /// CallGetEDID
        /// </summary>
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            if (!isSupported) { return DisplayErrorCode.NotSupport; }

            // Both the bytes and the error code come from the held device instance.
            return ddNVIDIA.CallGetEDID(path, ref edid);
        }

        /// <summary>
        /// CallGetPreferredMode
        /// </summary>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // Unlike most hooks around it, this one is not gated on isSupported; a false from the
            // EDID parser becomes Failed.
            return GetPreferedModeFromEDID(GetEDID(path), ref mode) ? DisplayErrorCode.Success : DisplayErrorCode.Failed;
        }

        // NVIDIAではサポートされていないのかlength > 2で読み出せないため未サポート
        protected override DisplayErrorCode CallReadI2C(DisplayPathInfo path, uint address, uint subaddress, int length, ref List<byte> buffer)
        { return DisplayErrorCode.NotSupport; }

        // WriteI2Cまだ呼んでるかもしれないので未サポート
        protected override DisplayErrorCode CallWriteI2C(DisplayPathInfo path, uint address, uint subaddress, List<byte> buffer)
        { return DisplayErrorCode.NotSupport; }

        /// <summary>
        /// AUX reads and writes are declined in the same way as the I2C calls above.
        /// </summary>
        protected override DisplayErrorCode CallReadAUX(DisplayPathInfo path, uint address, int length, ref List<byte> buffer, AUXOpType optype)
        { return DisplayErrorCode.NotSupport; }

        protected override DisplayErrorCode CallWriteAUX(DisplayPathInfo path, uint address, List<byte> buffer, AUXOpType optype)
        { return DisplayErrorCode.NotSupport; }

        /// <summary>
        /// CallGetSupportedMultiMonitorsCount
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            if (!isSupported) { return DisplayErrorCode.NotSupport; }

            // A fixed count of two is reported when supported, the same value the newer device
            // class gives.
            count = 2;
            return DisplayErrorCode.Success;
        }

        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        { return DisplayErrorCode.NotSupport; }

        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        { return DisplayErrorCode.NotSupport; }

        /// <summary>
        /// CallIsNeedNativeAPI
        /// </summary>
        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// CallGetComparerForIndexing
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported) { return DisplayErrorCode.NotSupport; }

            comparer = new DisplayPathInfoComparer(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// CallGetComparerForClone
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported) { return DisplayErrorCode.NotSupport; }

            comparer = new DisplayPathInfoComparerForClone(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// CallGetMonitorPowerState
        /// </summary>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// CallSetMonitorPowerState
        /// </summary>
        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// CallGetSupportedPowerControlFunction
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            return DisplayErrorCode.NotSupport;
        }

        unsafe private void ReleaseLibraryOnDispose()
        {
            // The handle is released only when isSupported is true; the reference count is neither
            // consulted nor reset on this path.
            if (isSupported)
            {
                if (hNvCplLib != null)
                {
                    Module1.FreeLibrary(hNvCplLib);
                }
                // Clearing the field makes a repeated call harmless, since the null check above
                // then skips FreeLibrary.
                hNvCplLib = null;
            }
        }

        unsafe private void ReleaseLibraryOnFinalize()
        {
            // Runs on the finalizer path with the same steps as the dispose-time release, touching
            // only the native handle.
            if (isSupported)
            {
                if (hNvCplLib != null)
                {
                    Module1.FreeLibrary(hNvCplLib);
                }
                hNvCplLib = null;
            }
        }

        private bool GetTargetDeviceName(DisplayPathInfo path, ref TargetDeviceName tdn)
        {
            // As in the newer class, the EDID buffer is passed by ref and any exception from
            // reading or parsing is swallowed, leaving the result false.
            List<byte> edid = null;
            edid = new List<byte>();
            bool retval = false;

            try
            {
                if (CallGetEDID(path, ref edid) == DisplayErrorCode.Success)
                {
                    retval = ParseEDID(edid.ToArray(), ref tdn);
                }
            }
            catch (Exception) { }

            return retval;
        }

        unsafe private bool ParseDeviceStr(string dev, int* targetid, OutputTechnology* tech)
        {
            *targetid = -1;
            *tech = (OutputTechnology)(-1);

            // Both outputs are set to -1 first, so most false returns leave them at -1. When the
            // second character falls below 'A', however, tech has already been set to DVI or HD15
            // while targetid stays -1.
            if (dev.StartsWith("#"))
            {
                dev = dev.Remove(0, 1);
            }

            // A '#' is removed before a '-', so "#-DB" becomes "DB", while "-#DB" becomes "#DB"
            // and then fails the letter test below.
            if (dev.StartsWith("-"))
            {
                dev = dev.Remove(0, 1);
            }

            // At least two characters must remain after stripping: the first selects the
            // technology and the second the target index.
            if (dev.Length < 2)
            {
                return false;
            }

            if (dev.StartsWith("D"))
            {
                *tech = OutputTechnology.DVI;
            }
            else if (dev.StartsWith("A"))
            {
                *tech = OutputTechnology.HD15;
            }
            else
            {
                return false;
            }

            // The index is the second character's offset from 'A', so "DB" gives 1 and "AA" gives
            // 0. Only values below 'A' are rejected, so a lowercase 'c' yields 34.
            Int32 tid = Convert.ToInt32(dev[1]) - Convert.ToInt32('A');
            if (tid < 0)
            {
                return false;
            }

            *targetid = tid;

            return true;
        }

        private DisplayErrorCode SetDisplayAll(DisplayItem item, ref DisplayProcFlag flag)
        {
            return DisplayErrorCode.NotSupport;
        } // SetDisplayAll


        unsafe private void FreeNvidiaLibrary()
        {
            // Pre-decrement: a count of 2 becomes 1 and keeps the library loaded, while a count of
            // 1 reaches 0 and frees it.
            int cnt = --referencLibCnt;
            if (cnt <= 0)
            {
                if (hNvCplLib != null)
                {
                    Module1.FreeLibrary(hNvCplLib);
                    hNvCplLib = null;
                }
                // Resetting to zero keeps the count from staying negative when the method runs
                // more times than the library was referenced.
                referencLibCnt = 0;
            }
        }


        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The true branch handles explicit disposal and the false branch the finalizer. In
            // both, base.Dispose runs in finally, so the base cleanup still happens if releasing
            // the library throws.
            if (disposing)
            {
                try
                {
                    // リソース(DisplayDeviceNVIDIALegacy)解放
                    ReleaseLibraryOnDispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                try
                {
                    ReleaseLibraryOnFinalize();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
    }
}

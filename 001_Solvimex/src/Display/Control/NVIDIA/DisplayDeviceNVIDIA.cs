/*
 * Implements the display-control hooks for one GPU vendor on top of the shared DisplayDevice base,
 * answering each Call* hook with a DisplayErrorCode. Most hooks first check isSupported and return
 * NotSupport when it is false. The gamma, power-state, primary-resolution and native-API hooks
 * always return NotSupport. Setting a display tries the all-at-once path before the device-only
 * path. Preferred modes and target names come from EDID bytes that are read and then parsed by
 * base helpers.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;

namespace Solvimex.Display.Control.NVIDIA
{
    internal partial class DisplayDeviceNVIDIA : DisplayDevice
    {
        private List<uint> ListGPUHandle;
        private const String NVSignature = "nv";

        /// <summary>
        /// CallSetCurrentDisplay
        /// </summary>
        protected override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            var retval = DisplayErrorCode.Success;
            // The combined path is tried only when the item asks for source resolution and holds
            // at least one entry; an empty item goes straight to the device-only path.
            if (item.IsSourceResolution && item.Count > 0)
            {
                retval = SetDisplayAll(item, ref flag);
                // Only NotSupport triggers the fallback; if SetDisplayAll returns Failed, for
                // example, that result is returned without trying SetDisplayDeviceOnly.
                if (retval == DisplayErrorCode.NotSupport)
                {
                    retval = SetDisplayDeviceOnly(item, ref flag);
                }
            }
            else
            {
                retval = SetDisplayDeviceOnly(item, ref flag);
            }

            return retval;
        }

        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item) { return DisplayErrorCode.NotSupport; }

        /// <summary>
        /// CallGetPreferredMode
        /// </summary>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            // This hook has no isSupported gate; the result rests on GetEDID and
            // GetPreferedModeFromEDID, and a false from the parser is reported as Failed.
            return GetPreferedModeFromEDID(GetEDID(path), ref mode) ? DisplayErrorCode.Success : DisplayErrorCode.Failed;
        }

        /// <summary>
        /// CallGetSupportedMultiMonitorsCount
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // A fixed count of two monitors is reported whenever the device is supported.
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
            // isenable is not assigned here, so it keeps the value the caller passed in.
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// CallGetComparerForIndexing
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            // Each call hands out a new comparer built with false; the clone hook below does the
            // same with DisplayPathInfoComparerForClone.
            comparer = new DisplayPathInfoComparer(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// CallGetComparerForClone
        /// </summary>
        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            if (!isSupported)
            {
                return DisplayErrorCode.NotSupport;
            }

            comparer = new DisplayPathInfoComparerForClone(false);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// CallGetMonitorPowerState
        /// </summary>
        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            // Neither ref output is assigned, so capable and current keep whatever the caller
            // passed in.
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

        private OutputTechnology ConvDevTypeToGeneric(uint d)
        {
            // Maps a raw numeric connector code onto the generic OutputTechnology enum. Several
            // codes can share one value, and six of them give SVIDEO. Any code not listed, for
            // example 0x20, yields Unknown rather than an error.
            switch (d)
            {
                case (uint)0x00:
                    return OutputTechnology.HD15;

                case (uint)0x61:
                    return OutputTechnology.HDMI;

                case (uint)0x31:
                    return OutputTechnology.DVI;

                case (uint)0x47:
                    return OutputTechnology.DISPLAYPORT_EMBEDDED;

                case (uint)0x46:
                    return OutputTechnology.DISPLAYPORT_EXTERNAL;

                case (uint)0x10:
                case (uint)0x11:
                case (uint)0x13:
                case (uint)0x14:
                case (uint)0x16:
                case (uint)0x17:
                    return OutputTechnology.SVIDEO;

                case (uint)0x40:
                    return OutputTechnology.INTERNAL;

                default:
                    return OutputTechnology.Unknown;
            }
        }

        private bool GetTargetDeviceName(DisplayPathInfo path, ref TargetDeviceName tdn)
        {
            // The EDID buffer starts empty and is passed by ref, so CallGetEDID may fill it or
            // hand back another list.
            List<byte> edid = null;
            edid = new List<byte>();
            var retval = false;

            try
            {
                // tdn reaches ParseEDID only after a successful read, and any exception from
                // reading or parsing is swallowed, so the caller sees only true or false.
                if (CallGetEDID(path, ref edid) == DisplayErrorCode.Success)
                {
                    retval = ParseEDID(edid.ToArray(), ref tdn);
                }
            }
            catch (Exception) { }

            return retval;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // No resources of its own are released here; disposal is left entirely to the base
            // class.
            base.Dispose(disposing);
        }
    }
}

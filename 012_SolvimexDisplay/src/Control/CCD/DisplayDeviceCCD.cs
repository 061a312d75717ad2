/*
 * Reads and writes the Windows display configuration through QueryDisplayConfig, SetDisplayConfig
 * and DisplayConfigGetDeviceInfo, and answers the base class's queries with DisplayItem and
 * DisplayPathInfo objects. Reads go through QueryConfig and then ToDisplayPathInfo, which turns
 * each native path into a DisplayPathInfo and caches adapter names per LUID for the length of one
 * call. Writes go through ApplyDisplayConfig: BuildConfig turns the item's active paths back into
 * native arrays, or, when the item has no paths, a topology flag is sent instead. Stored paths
 * carry an adapter device path rather than a LUID, so FindAdapter runs a fresh query and matches
 * the path back to a live LUID before each write or device-info request. The constructor sets
 * isSupported once, and each method that uses the API checks it first; the I2C, AUX, 3D gamma,
 * colour, power and comparer methods return NotSupport.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;
using Solvimex.Display.Control.Legacy;

namespace Solvimex.Display.Control.CCD
{
    /// <summary>
    /// <para>Implementation class of the Windows display-configuration API (CCD: QueryDisplayConfig / SetDisplayConfig).</para>
    /// </summary>
    internal partial class DisplayDeviceCCD : DisplayDeviceBase
    {
        //--------------------------------------------
        // Windows API (wingdi.h, winuser.h)
        //--------------------------------------------
        // the WA_* converters (connectors the OS misrecognises) judge by the GPU types the chain uses
        private ItemConversion myconConversion = new ItemConversion();

        /// <summary>
        /// QDC_ALL_PATHS lists every source and target pairing, including inactive ones;
        /// CallGetAllDisplayPaths, CallGetSupportedMultiMonitorsCount and FindAdapter use it.
        /// QDC_ONLY_ACTIVE_PATHS is used by CallGetCurrentDisplay and GetGdiDeviceName.
        /// </summary>
        private const uint QDC_ALL_PATHS = 0x00000001;
        private const uint QDC_ONLY_ACTIVE_PATHS = 0x00000002;

        /// <summary>
        /// The topology flags are used only by ApplyDisplayConfig for an item with no paths. They
        /// replace the supplied arrays, which are then passed as zero and null.
        /// </summary>
        private const uint SDC_TOPOLOGY_INTERNAL = 0x00000001;
        private const uint SDC_TOPOLOGY_CLONE = 0x00000002;
        private const uint SDC_TOPOLOGY_EXTEND = 0x00000004;
        private const uint SDC_TOPOLOGY_EXTERNAL = 0x00000008;
        /// <summary>
        /// ApplyDisplayConfig combines SDC_USE_SUPPLIED_DISPLAY_CONFIG with SDC_APPLY or
        /// SDC_VALIDATE. It adds SDC_ALLOW_CHANGES only when BuildConfig left a path without a
        /// source or target mode.
        /// </summary>
        private const uint SDC_USE_SUPPLIED_DISPLAY_CONFIG = 0x00000020;
        private const uint SDC_VALIDATE = 0x00000040;
        private const uint SDC_APPLY = 0x00000080;
        private const uint SDC_SAVE_TO_DATABASE = 0x00000200;
        private const uint SDC_ALLOW_CHANGES = 0x00000400;

        /// <summary>
        /// DISPLAYCONFIG_PATH_MODE_IDX_INVALID marks a path with no entry in the mode array.
        /// BuildConfig gives every new path this value, and ToDisplayPathInfo's length check
        /// rejects it because 0xffffffff is larger than any array length.
        /// </summary>
        private const uint DISPLAYCONFIG_PATH_ACTIVE = 0x00000001;
        private const uint DISPLAYCONFIG_PATH_MODE_IDX_INVALID = 0xffffffff;
        private const uint DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE = 1;
        private const uint DISPLAYCONFIG_MODE_INFO_TYPE_TARGET = 2;
        /// <summary>
        /// These are the defaults BuildConfig substitutes when a DisplayPathInfo holds
        /// ColorFormat.Unknown, Rotation.Idintify or ScalingType.Unknown.
        /// </summary>
        private const uint DISPLAYCONFIG_PIXELFORMAT_32BPP = 4;
        private const uint DISPLAYCONFIG_ROTATION_IDENTITY = 1;
        private const uint DISPLAYCONFIG_SCALING_PREFERRED = 128;

        /// <summary>
        /// These are the request types for the DisplayConfigGetDeviceInfo overloads. Each type must
        /// go with its own struct, whose header.size is set to Marshal.SizeOf of that struct.
        /// </summary>
        private const uint DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1;
        private const uint DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME = 2;
        private const uint DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE = 3;
        private const uint DISPLAYCONFIG_DEVICE_INFO_GET_ADAPTER_NAME = 4;

        // DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS.edidIdsValid
        private const uint DISPLAYCONFIG_TARGET_EDID_IDS_VALID = 0x00000004;

        /// <summary>
        /// GetAdapterName strips this prefix from the adapter device path when the path starts with
        /// it.
        /// </summary>
        private const string DevicePathProtocol = @"\\?\";

        /// <summary>
        /// QueryConfig retries while QueryDisplayConfig returns ERROR_INSUFFICIENT_BUFFER. Any
        /// other non-zero code is treated as failure.
        /// </summary>
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// ToKey packs the two halves into one long so LUIDs can be used as dictionary keys and
        /// compared.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_RATIONAL
        {
            public uint Numerator;
            public uint Denominator;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_2DREGION
        {
            public uint cx;
            public uint cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_SOURCE_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public uint statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public uint outputTechnology;
            public uint rotation;
            public uint scaling;
            public DISPLAYCONFIG_RATIONAL refreshRate;
            public uint scanLineOrdering;
            /// <summary>
            /// This is a native BOOL. BuildConfig always writes 1, and ToDisplayPathInfo treats any
            /// non-zero value as available.
            /// </summary>
            public int targetAvailable;
            public uint statusFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_INFO
        {
            public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
            public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
            /// <summary>
            /// Only the DISPLAYCONFIG_PATH_ACTIVE bit is read or written here.
            /// </summary>
            public uint flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
        {
            /// <summary>
            /// The ulong needs 8-byte alignment, which offset 16 in DISPLAYCONFIG_MODE_INFO
            /// satisfies. The struct takes 48 bytes (five 8-byte members and two uints), so it ends
            /// exactly at the union's 64-byte size.
            /// </summary>
            public ulong pixelRate;
            public DISPLAYCONFIG_RATIONAL hSyncFreq;
            public DISPLAYCONFIG_RATIONAL vSyncFreq;
            public DISPLAYCONFIG_2DREGION activeSize;
            public DISPLAYCONFIG_2DREGION totalSize;
            public uint videoStandard;
            public uint scanLineOrdering;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_SOURCE_MODE
        {
            public uint width;
            public uint height;
            public uint pixelFormat;
            public int positionX;
            public int positionY;
        }

        // union { targetMode; sourceMode; desktopImageInfo; } : 64 bytes
        [StructLayout(LayoutKind.Explicit, Size = 64)]
        private struct DISPLAYCONFIG_MODE_INFO
        {
            /// <summary>
            /// targetMode and sourceMode share offset 16, so only the member named by infoType
            /// holds meaningful data. ToDisplayPathInfo checks infoType before reading either one.
            /// The explicit Size keeps each array element at 64 bytes even though sourceMode fills
            /// only 20 of them.
            /// </summary>
            [FieldOffset(0)] public uint infoType;
            [FieldOffset(4)] public uint id;
            [FieldOffset(8)] public LUID adapterId;
            [FieldOffset(16)] public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetMode;
            [FieldOffset(16)] public DISPLAYCONFIG_SOURCE_MODE sourceMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_DEVICE_INFO_HEADER
        {
            /// <summary>
            /// size must be the size of the whole request struct, not of this header; each caller
            /// sets it with Marshal.SizeOf of the outer struct.
            /// </summary>
            public uint type;
            public uint size;
            public LUID adapterId;
            public uint id;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            /// <summary>
            /// With CharSet.Unicode, SizeConst counts UTF-16 characters, so the field is 64 bytes.
            /// The marshaler stops the string at the first null character.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string viewGdiDeviceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_TARGET_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            public uint flags;
            public uint outputTechnology;
            /// <summary>
            /// The two EDID ids are meaningful only when flags has
            /// DISPLAYCONFIG_TARGET_EDID_IDS_VALID set; GetTargetDeviceName passes zero otherwise.
            /// </summary>
            public ushort edidManufactureId;
            public ushort edidProductCodeId;
            public uint connectorInstance;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string monitorFriendlyDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string monitorDevicePath;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_TARGET_PREFERRED_MODE
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            public uint width;
            public uint height;
            public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetMode;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_ADAPTER_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string adapterDevicePath;
        }

        /// <summary>
        /// Besides sizing the arrays in QueryConfig, the constructor calls this as a probe for
        /// whether the API exists.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        /// <summary>
        /// The two counts are in/out: they go in as the array capacity and come back as the number
        /// of elements filled. QueryConfig trims the arrays to the returned counts.
        /// currentTopologyId is always IntPtr.Zero here.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, [Out] DISPLAYCONFIG_PATH_INFO[] pathArray,
                                                     ref uint numModeInfoArrayElements, [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray,
                                                     IntPtr currentTopologyId);

        /// <summary>
        /// ApplyDisplayConfig calls this with 0 and null arrays for a topology-only change, and
        /// with the arrays from BuildConfig otherwise.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern int SetDisplayConfig(uint numPathArrayElements, [In] DISPLAYCONFIG_PATH_INFO[] pathArray,
                                                   uint numModeInfoArrayElements, [In] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, uint flags);

        /// <summary>
        /// The four overloads bind the same export, one per request struct, so the marshaler lays
        /// out the right structure; the header.type set by each caller picks how user32 reads it.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME requestPacket);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_TARGET_DEVICE_NAME requestPacket);

        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_TARGET_PREFERRED_MODE requestPacket);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_ADAPTER_NAME requestPacket);

        //--------------------------------------------
        // Constructor
        //--------------------------------------------
        /// <summary>
        /// <para>The CCD API is supported where it answers (Windows 7 or later).</para>
        /// </summary>
        public DisplayDeviceCCD()
        {
            // If user32 lacks the export, the P/Invoke throws EntryPointNotFoundException, which
            // the catch below turns into isSupported = false. The buffer sizes are only a probe
            // and are thrown away.
            try
            {
                uint numPath, numMode;
                this.isSupported = (GetDisplayConfigBufferSizes(QDC_ALL_PATHS, out numPath, out numMode) == ERROR_SUCCESS);
            }
            catch (Exception)
            {
                // user32 without the CCD API (before Windows 7)
                this.isSupported = false;
            }
        }

        //--------------------------------------------
        // Override Member
        //--------------------------------------------
        /// <summary>
        /// <para>Set Preference of the Display Device (Implements CallSetCurrentDisplay in DiplayDeviceBase.)</para>
        /// </summary>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            // One SetDisplayConfig call changes both the path set and the modes, so a success
            // reports SetDevice and SetResolution together. On failure the flag is left as it was.
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // ApplyDisplayConfig strips SDC_SAVE_TO_DATABASE again when the item has no paths and
            // only a topology is applied.
            DisplayErrorCode result = this.ApplyDisplayConfig(item, SDC_APPLY | SDC_SAVE_TO_DATABASE);
            if (result == DisplayErrorCode.Success)
            {
                flag |= DisplayProcFlag.SetDevice | DisplayProcFlag.SetResolution;
            }
            return result;
        }

        /// <summary>
        /// <para>Validate Preference of the Display Device without applying it (Implements CallSetCurrentDisplayTest in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallSetCurrentDisplayTest(DisplayItem item, ref DisplayProcFlag flag)
        {
            // SDC_VALIDATE without SDC_APPLY changes nothing on screen, and the flag is not
            // touched.
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            return this.ApplyDisplayConfig(item, SDC_VALIDATE);
        }

        /// <summary>
        /// <para>Set display resolution: the source modes of the item are applied as they are. (Implements CallSetResolution in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallSetResolution(DisplayItem item)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // The clone keeps the caller's IsSourceResolution unchanged. Setting it to true makes
            // BuildConfig emit source modes. The whole path set of the item is applied, not only
            // the resolutions, and the local flag is discarded.
            DisplayItem target = item.Clone();
            target.IsSourceResolution = true;
            DisplayProcFlag flag = DisplayProcFlag.None;
            return CallSetCurrentDisplay(target, ref flag);
        }

        /// <summary>
        /// <para>Set primary display resolution (Implements CallSetPrimaryResolution in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            // The configuration is always applied as a whole, so the primary display gets no
            // separate handling.
            return CallSetResolution(item);
        }

        /// <summary>
        /// <para>Get the active paths with their source and target modes (Implements CallGetCurrentDisplay in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            DISPLAYCONFIG_PATH_INFO[] paths;
            DISPLAYCONFIG_MODE_INFO[] modes;

            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // A failed query returns Fail, while CallGetSupportedMultiMonitorsCount returns
            // RequireNext for the same failure.
            if (!QueryConfig(QDC_ONLY_ACTIVE_PATHS, out paths, out modes))
                return DisplayErrorCode.Fail;

            // The dictionary maps the LUID key to the adapter name, so GetAdapterName runs once
            // per adapter per call.
            Dictionary<long, string> adapters = new Dictionary<long, string>();
            foreach (DISPLAYCONFIG_PATH_INFO p in paths)
            {
                // Only paths with the active bit are added; any returned path without it is left
                // out.
                if ((p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0)
                {
                    item.Add(ToDisplayPathInfo(p, modes, adapters));
                }
            }
            item.TopologyId = DisplayDeviceBase.CalcTopology(item);
            // Marking the item as carrying source modes means that applying it back later
            // (CallSetCurrentDisplay → BuildConfig) sends these resolutions too.
            item.IsSourceResolution = true;
            flag |= DisplayProcFlag.GetDevice | DisplayProcFlag.GetResolution;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get one path for each target of every adapter (Implements CallGetAllDisplayPaths in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            DISPLAYCONFIG_PATH_INFO[] paths;
            DISPLAYCONFIG_MODE_INFO[] modes;

            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            if (!QueryConfig(QDC_ALL_PATHS, out paths, out modes))
                return DisplayErrorCode.Fail;

            // QDC_ALL_PATHS lists every source x target; keep the active one of each target, else the first
            Dictionary<long, string> adapters = new Dictionary<long, string>();
            // keys and found are parallel lists: the position of a target's key in keys is the
            // position of its DisplayPathInfo in found.
            List<string> keys = new List<string>();
            List<DisplayPathInfo> found = new List<DisplayPathInfo>();
            foreach (DISPLAYCONFIG_PATH_INFO p in paths)
            {
                // The key combines the adapter LUID packed by ToKey with the target id. For
                // example, HighPart 1, LowPart 0 and target 3 give "4294967296:3".
                string key = String.Format("{0}:{1}", ToKey(p.targetInfo.adapterId), p.targetInfo.id);
                int index = keys.IndexOf(key);
                bool active = (p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0;
                if (index < 0)
                {
                    keys.Add(key);
                    found.Add(ToDisplayPathInfo(p, modes, adapters));
                }
                else if (active && found[index].SourceID == DisplayPathInfo.InvalidSourceID)
                {
                    // An inactive entry (InvalidSourceID, set by ToDisplayPathInfo) is replaced by
                    // the first active path for the same target. For example, target 3 seen first
                    // with no source and later active from source 1 ends up stored with source 1.
                    // Once an active entry is stored, later paths for that target are ignored.
                    found[index] = ToDisplayPathInfo(p, modes, adapters);
                }
            }
            foreach (DisplayPathInfo dpi in found)
            {
                item.Add(dpi);
            }
            // Only this all-paths query runs the conversion; CallGetCurrentDisplay does not. It
            // runs after every path has been added, using the inherited useGPUType.
            myconConversion.Convert(useGPUType, ref item);
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Queries the keys of the stored items that this configuration can apply (Implements CallGetAvailableDisplays in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<String> keys)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            DisplayItem item;
            // queryMultiPath is called with 0, 1, 2 and so on until it returns null, so a gap in
            // the indexes ends the scan.
            for (int i = 0; (item = queryMultiPath(i)) != null; i++)
            {
                // Hidden and keyless items are skipped before the validation call. A failed
                // validation only leaves that key out, so the method still returns Success.
                if (item.IsShown && item.Key.Length > 0 && SetCurrentDisplayTest(item) == DisplayErrorCode.Success)
                {
                    keys.Add(item.Key);
                }
            }
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get Monitor EDID that Windows keeps in the registry for the target's monitor (Implements CallGetEDID in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetEDID(DisplayPathInfo path, ref List<byte> edid)
        {
            LUID adapterId;
            byte[] data = null;

            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            TargetDeviceName tdn = null;
            // When the adapter can be found, a fresh target name is read from the OS. Otherwise
            // tdn stays null and the stored path.TargetDevice is used for the registry lookup.
            if (FindAdapter(path, out adapterId))
            {
                tdn = GetTargetDeviceName(adapterId, path.TargetID);
            }
            if (GetEDIDFromRegistry(tdn ?? path.TargetDevice, ref data) == DisplayErrorCode.Success)
            {
                edid.AddRange(data);
                return DisplayErrorCode.Success;
            }
            // the driver may read it
            return DisplayErrorCode.RequireNext;
        }

        /// <summary>
        /// <para>Get preferred mode of the target, else from its EDID (Implements CallGetPreferredMode in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetPreferredMode(DisplayPathInfo path, ref TargetModeInfo mode)
        {
            LUID adapterId;

            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            if (FindAdapter(path, out adapterId))
            {
                // This asks the OS for the monitor's preferred timing on the target resolved
                // through FindAdapter.
                DISPLAYCONFIG_TARGET_PREFERRED_MODE pm = new DISPLAYCONFIG_TARGET_PREFERRED_MODE();
                pm.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE;
                pm.header.size = (uint)Marshal.SizeOf(typeof(DISPLAYCONFIG_TARGET_PREFERRED_MODE));
                pm.header.adapterId = adapterId;
                pm.header.id = path.TargetID;
                if (DisplayConfigGetDeviceInfo(ref pm) == ERROR_SUCCESS)
                {
                    // Only the signal timing is copied; the width and height fields of the reply
                    // are not read.
                    SetTargetMode(mode, pm.targetMode);
                    return DisplayErrorCode.Success;
                }
            }
            // This fallback runs when no adapter matches or the request fails. It reads the EDID
            // through the base GetEDID (which may reach CallGetEDID above) and parses the
            // preferred mode from it, returning Fail if that parse fails.
            return (DisplayDeviceBase.GetPreferedModeFromEDID(this.GetEDID(path), ref mode)) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// I2C and AUX access are not offered through this API, so these four methods return
        /// NotSupport at once.
        /// </summary>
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

        /// <summary>
        /// <para>Set Gamma Ramp on the GDI device of the target's source. (Implements CallSetGammaRamp in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // GetGdiDeviceName returns null when the target is not active now or the name request
            // fails; that case is reported as Fail without calling GDI.
            string name = GetGdiDeviceName(path);
            return (name != null) ? DisplayDeviceLegacy.SetDeviceGammaRamp(name, path) : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Get Gamma Ramp from the GDI device of the target's source. (Implements CallGetGammaRamp in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            string name = GetGdiDeviceName(path);
            return (name != null) ? DisplayDeviceLegacy.GetDeviceGammaRamp(name, ref path) : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// 3D gamma ramps and colour settings return NotSupport here.
        /// </summary>
        protected override DisplayErrorCode CallIsSupportedGammaRamp3D(ref bool issupported)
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

        protected override DisplayErrorCode CallGetColor(ref DisplayPathInfo path)
        {
            return DisplayErrorCode.NotSupport;
        }

        /// <summary>
        /// <para>The number of sources the adapters drive at once (Implements CallGetSupportedMultiMonitorsCount in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedMultiMonitorsCount(ref int count)
        {
            DISPLAYCONFIG_PATH_INFO[] paths;
            DISPLAYCONFIG_MODE_INFO[] modes;

            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            if (!QueryConfig(QDC_ALL_PATHS, out paths, out modes))
                return DisplayErrorCode.RequireNext;

            // Distinct (adapter, source id) pairs are counted across all paths. Each source
            // appears once per target it can drive, so 2 sources × 3 targets give 6 paths but a
            // count of 2.
            List<string> sources = new List<string>();
            foreach (DISPLAYCONFIG_PATH_INFO p in paths)
            {
                string key = String.Format("{0}:{1}", ToKey(p.sourceInfo.adapterId), p.sourceInfo.id);
                if (!sources.Contains(key))
                {
                    sources.Add(key);
                }
            }
            // An empty path list gives RequireNext, like a failed query, and count is left
            // unchanged.
            if (sources.Count == 0)
                return DisplayErrorCode.RequireNext;

            count = sources.Count;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// Clone counts, native-API needs, comparers and monitor power control return NotSupport
        /// here.
        /// </summary>
        protected override DisplayErrorCode CallGetSupportedCloneMonitorsCount(ref int count)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallIsNeedNativeAPI(ref bool isenable)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetComparerForIndexing(ref IComparer<DisplayPathInfo> comparer)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetComparerForClone(ref IComparer<DisplayPathInfo> comparer)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallSetMonitorPowerState(DisplayPathInfo path, PowerState state)
        {
            return DisplayErrorCode.NotSupport;
        }

        protected override DisplayErrorCode CallGetSupportedPowerControlFunction(ref PowerControlFunction support)
        {
            return DisplayErrorCode.NotSupport;
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------
        /// <summary>
        /// <para>QueryDisplayConfig with buffers of the size GetDisplayConfigBufferSizes gives.</para>
        /// </summary>
        private static bool QueryConfig(uint flags, out DISPLAYCONFIG_PATH_INFO[] paths, out DISPLAYCONFIG_MODE_INFO[] modes)
        {
            int ret;
            do
            {
                uint numPath, numMode;
                // The outputs are reset on each pass, so a failed size call returns false with
                // both arrays null.
                paths = null;
                modes = null;
                ret = GetDisplayConfigBufferSizes(flags, out numPath, out numMode);
                if (ret != ERROR_SUCCESS)
                {
                    return false;
                }
                paths = new DISPLAYCONFIG_PATH_INFO[numPath];
                modes = new DISPLAYCONFIG_MODE_INFO[numMode];
                // The counts are passed again by ref; on success they hold how many entries were
                // filled, which can be fewer than were allocated.
                ret = QueryDisplayConfig(flags, ref numPath, paths, ref numMode, modes, IntPtr.Zero);
                if (ret == ERROR_SUCCESS)
                {
                    // Trimming means callers can take Length as the number of valid entries and
                    // never see zero-filled leftovers.
                    Array.Resize(ref paths, (int)numPath);
                    Array.Resize(ref modes, (int)numMode);
                }
            }
            // the configuration changed between the two calls
            while (ret == ERROR_INSUFFICIENT_BUFFER);

            // On any other error the result is false, and the arrays may be allocated but not
            // trimmed.
            return (ret == ERROR_SUCCESS);
        }

        /// <summary>
        /// <para>Apply (SDC_APPLY) or validate (SDC_VALIDATE) the item: its paths, or its topology alone when it has no path.</para>
        /// </summary>
        private DisplayErrorCode ApplyDisplayConfig(DisplayItem item, uint flags)
        {
            // An item with no paths asks the OS to apply one of its stored topologies instead of a
            // supplied configuration.
            if (item.Count == 0)
            {
                uint topology;
                switch (item.TopologyId)
                {
                    case Topology.Single: topology = SDC_TOPOLOGY_INTERNAL; break;
                    case Topology.Single_External: topology = SDC_TOPOLOGY_EXTERNAL; break;
                    case Topology.Clone: topology = SDC_TOPOLOGY_CLONE; break;
                    case Topology.Extend: topology = SDC_TOPOLOGY_EXTEND; break;
                    // Any other Topology value fails without calling the API.
                    default: return DisplayErrorCode.Fail;
                }
                // For example, CallSetCurrentDisplay with a Clone item turns SDC_APPLY |
                // SDC_SAVE_TO_DATABASE (0x280) into SDC_APPLY | SDC_TOPOLOGY_CLONE (0x82).
                flags = (flags & ~SDC_SAVE_TO_DATABASE) | topology;
                return (SetDisplayConfig(0, null, 0, null, flags) == ERROR_SUCCESS) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
            }

            DISPLAYCONFIG_PATH_INFO[] paths;
            DISPLAYCONFIG_MODE_INFO[] modes;
            bool complete;
            // BuildConfig fails only when an active path's adapter cannot be found, so nothing is
            // applied in that case.
            if (!BuildConfig(item, out paths, out modes, out complete))
                return DisplayErrorCode.Fail;

            // 解像度の指定がない(モードを省いた)パスはOSに補完させる
            flags |= SDC_USE_SUPPLIED_DISPLAY_CONFIG | (complete ? 0u : SDC_ALLOW_CHANGES);
            // For example, SDC_APPLY | SDC_SAVE_TO_DATABASE with complete paths gives 0x2A0; when
            // a path lacks a mode, 0x400 is added, giving 0x6A0. An item whose paths are all
            // inactive reaches this call with empty arrays.
            return (SetDisplayConfig((uint)paths.Length, paths, (uint)modes.Length, modes, flags) == ERROR_SUCCESS)
                ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Build the path and mode arrays of the item's active paths.</para>
        /// <para>complete is false when a source or target mode is left for the OS to choose.</para>
        /// </summary>
        private bool BuildConfig(DisplayItem item, out DISPLAYCONFIG_PATH_INFO[] paths, out DISPLAYCONFIG_MODE_INFO[] modes, out bool complete)
        {
            // Each modeInfoIdx is the index into modeList at the moment its entry is added, so
            // entries are only appended and never reordered or removed.
            List<DISPLAYCONFIG_PATH_INFO> pathList = new List<DISPLAYCONFIG_PATH_INFO>();
            List<DISPLAYCONFIG_MODE_INFO> modeList = new List<DISPLAYCONFIG_MODE_INFO>();
            paths = null;
            modes = null;
            complete = true;

            foreach (DisplayPathInfo dpi in item)
            {
                LUID adapterId;
                // Inactive paths, which ToDisplayPathInfo marks with InvalidSourceID, are left
                // out, so only active paths are sent.
                if (dpi.SourceID == DisplayPathInfo.InvalidSourceID)
                    continue;
                // One unresolved adapter aborts the whole build; no partial configuration is
                // produced.
                if (!FindAdapter(dpi, out adapterId))
                    return false;

                DISPLAYCONFIG_PATH_INFO p = new DISPLAYCONFIG_PATH_INFO();
                p.flags = DISPLAYCONFIG_PATH_ACTIVE;
                p.sourceInfo.adapterId = adapterId;
                p.sourceInfo.id = dpi.SourceID;
                p.sourceInfo.modeInfoIdx = DISPLAYCONFIG_PATH_MODE_IDX_INVALID;
                // The source and the target get the same LUID, the one FindAdapter resolved from
                // the target.
                p.targetInfo.adapterId = adapterId;
                p.targetInfo.id = dpi.TargetID;
                // Both indexes start invalid and change only when a matching mode entry is added
                // below.
                p.targetInfo.modeInfoIdx = DISPLAYCONFIG_PATH_MODE_IDX_INVALID;
                p.targetInfo.outputTechnology = (uint)dpi.OutputConnector;
                // Values other than Idintify, and Scaling values other than Unknown, are passed as
                // their numeric enum values.
                p.targetInfo.rotation = (dpi.Rotation == Rotation.Idintify) ? DISPLAYCONFIG_ROTATION_IDENTITY : (uint)dpi.Rotation;
                p.targetInfo.scaling = (dpi.Scaling == ScalingType.Unknown) ? DISPLAYCONFIG_SCALING_PREFERRED : (uint)dpi.Scaling;
                p.targetInfo.refreshRate.Numerator = dpi.RefreshRate.Numerator;
                p.targetInfo.refreshRate.Denominator = dpi.RefreshRate.Denominator;
                p.targetInfo.scanLineOrdering = (uint)dpi.ScanLineOrdering;
                p.targetInfo.targetAvailable = 1;

                SourceModeInfo sm = dpi.SourceMode;
                // Without source resolution or a positive size, no mode is added, both indexes
                // stay invalid and complete becomes false.
                if (item.IsSourceResolution && sm != null && sm.Width > 0 && sm.Height > 0)
                {
                    // クローンは同じソースのモードを共有する
                    int index = modeList.FindIndex(m => m.infoType == DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE && m.id == dpi.SourceID
                                                        && ToKey(m.adapterId) == ToKey(adapterId));
                    // For example, two targets cloned from source 0 on one adapter: the first adds
                    // an entry at index 0, and the second finds it and points to 0. The second
                    // path's own SourceMode values are not used.
                    if (index < 0)
                    {
                        DISPLAYCONFIG_MODE_INFO m = new DISPLAYCONFIG_MODE_INFO();
                        m.infoType = DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE;
                        m.id = dpi.SourceID;
                        m.adapterId = adapterId;
                        m.sourceMode.width = sm.Width;
                        m.sourceMode.height = sm.Height;
                        // ColorFormat.Unknown is replaced by 32 bpp; other formats pass as their
                        // numeric values.
                        m.sourceMode.pixelFormat = (sm.PixelFormat == ColorFormat.Unknown) ? DISPLAYCONFIG_PIXELFORMAT_32BPP : (uint)sm.PixelFormat;
                        m.sourceMode.positionX = sm.Position.X;
                        m.sourceMode.positionY = sm.Position.Y;
                        index = modeList.Count;
                        modeList.Add(m);
                    }
                    p.sourceInfo.modeInfoIdx = (uint)index;

                    // 信号のモードは、リフレッシュレートが合い、ソースと同じ大きさか拡大縮小の指定があるときだけ渡す
                    TargetModeInfo tm = dpi.TargetMode;
                    // With a 90° or 270° rotation, the signal's expected size is the source size
                    // transposed. For example, a 1920×1080 source rotated by 90° expects an active
                    // size of 1080×1920.
                    bool rotated = (dpi.Rotation == Rotation.Rotate90 || dpi.Rotation == Rotation.Rotate270);
                    uint w = rotated ? sm.Height : sm.Width;
                    uint h = rotated ? sm.Width : sm.Height;
                    // The positive vSync denominator guard keeps a rational with a zero
                    // denominator out. A RefreshRate with Denominator 0 counts as unset, so the
                    // rate comparison is skipped. When the test fails, the target index stays
                    // invalid and the OS picks the timing.
                    if (tm != null && tm.ActiveSize.X > 0 && tm.ActiveSize.Y > 0 && tm.vSyncFreq.Denominator > 0
                        && (dpi.RefreshRate.Denominator == 0 || dpi.RefreshRate.RefreshRateRounded == tm.vSyncFreq.RefreshRateRounded)
                        && ((tm.ActiveSize.X == w && tm.ActiveSize.Y == h) || dpi.Scaling == ScalingType.Stretched
                            || dpi.Scaling == ScalingType.Centered || dpi.Scaling == ScalingType.AspectRatioCenterdMax))
                    {
                        DISPLAYCONFIG_MODE_INFO m = new DISPLAYCONFIG_MODE_INFO();
                        m.infoType = DISPLAYCONFIG_MODE_INFO_TYPE_TARGET;
                        m.id = dpi.TargetID;
                        m.adapterId = adapterId;
                        // The long pixel rate is cast to the native ulong; SetTargetMode casts it
                        // back when reading.
                        m.targetMode.pixelRate = (ulong)tm.PixelRate;
                        m.targetMode.hSyncFreq.Numerator = tm.hSyncFreq.Numerator;
                        m.targetMode.hSyncFreq.Denominator = tm.hSyncFreq.Denominator;
                        m.targetMode.vSyncFreq.Numerator = tm.vSyncFreq.Numerator;
                        m.targetMode.vSyncFreq.Denominator = tm.vSyncFreq.Denominator;
                        m.targetMode.activeSize.cx = tm.ActiveSize.X;
                        m.targetMode.activeSize.cy = tm.ActiveSize.Y;
                        m.targetMode.totalSize.cx = tm.TotalSize.X;
                        m.targetMode.totalSize.cy = tm.TotalSize.Y;
                        m.targetMode.videoStandard = tm.VideoStandard;
                        m.targetMode.scanLineOrdering = (uint)tm.ScanLineOrdering;
                        // The index is taken before Add, so it is the new entry's position. Unlike
                        // source modes, target modes are never shared between paths.
                        p.targetInfo.modeInfoIdx = (uint)modeList.Count;
                        modeList.Add(m);
                    }
                }
                // A single path that lacks either mode makes complete false, which adds
                // SDC_ALLOW_CHANGES for the whole configuration.
                if (p.sourceInfo.modeInfoIdx == DISPLAYCONFIG_PATH_MODE_IDX_INVALID || p.targetInfo.modeInfoIdx == DISPLAYCONFIG_PATH_MODE_IDX_INVALID)
                {
                    complete = false;
                }
                pathList.Add(p);
            }

            paths = pathList.ToArray();
            modes = modeList.ToArray();
            return true;
        }

        /// <summary>
        /// <para>Find the adapter of the path by its device path, else the adapter that has the target.</para>
        /// </summary>
        private bool FindAdapter(DisplayPathInfo path, out LUID adapterId)
        {
            // Each call runs a full QDC_ALL_PATHS query plus one GetAdapterName per path with the
            // matching target id. BuildConfig calls this once per active path.
            DISPLAYCONFIG_PATH_INFO[] paths;
            DISPLAYCONFIG_MODE_INFO[] modes;
            // The LUID is zeroed so the out value is defined when nothing matches.
            adapterId = new LUID();

            if (!QueryConfig(QDC_ALL_PATHS, out paths, out modes))
                return false;

            bool found = false;
            foreach (DISPLAYCONFIG_PATH_INFO p in paths)
            {
                if (p.targetInfo.id != path.TargetID)
                    continue;
                // An adapter-name match wins at once. For example, if two adapters both expose
                // target 0 and the stored path names the second, the second LUID is returned even
                // though the first was seen first.
                if (GetAdapterName(p.targetInfo.adapterId) == path.AdapterDevicePath)
                {
                    adapterId = p.targetInfo.adapterId;
                    return true;
                }
                // If no name matches, the first adapter seen with this target id is returned.
                if (!found)
                {
                    adapterId = p.targetInfo.adapterId;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// <para>GDI device name (\\.\DISPLAYn) of the source that drives the target now.</para>
        /// </summary>
        private string GetGdiDeviceName(DisplayPathInfo path)
        {
            DISPLAYCONFIG_PATH_INFO[] paths;
            DISPLAYCONFIG_MODE_INFO[] modes;
            LUID adapterId;

            // The target must be in an active path now; an inactive or unresolvable target gives
            // null.
            if (!FindAdapter(path, out adapterId) || !QueryConfig(QDC_ONLY_ACTIVE_PATHS, out paths, out modes))
                return null;

            foreach (DISPLAYCONFIG_PATH_INFO p in paths)
            {
                // LUIDs are compared through ToKey because the struct has no equality operator.
                if ((p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0 && p.targetInfo.id == path.TargetID
                    && ToKey(p.targetInfo.adapterId) == ToKey(adapterId))
                {
                    DISPLAYCONFIG_SOURCE_DEVICE_NAME sn = new DISPLAYCONFIG_SOURCE_DEVICE_NAME();
                    sn.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
                    sn.header.size = (uint)Marshal.SizeOf(typeof(DISPLAYCONFIG_SOURCE_DEVICE_NAME));
                    sn.header.adapterId = p.sourceInfo.adapterId;
                    sn.header.id = p.sourceInfo.id;
                    // The name comes from the path's source adapter and id, not from the target;
                    // null is returned when the request fails.
                    return (DisplayConfigGetDeviceInfo(ref sn) == ERROR_SUCCESS) ? sn.viewGdiDeviceName : null;
                }
            }
            return null;
        }

        /// <summary>
        /// <para>Convert a path of QueryDisplayConfig to DisplayPathInfo.</para>
        /// </summary>
        private DisplayPathInfo ToDisplayPathInfo(DISPLAYCONFIG_PATH_INFO p, DISPLAYCONFIG_MODE_INFO[] modes, Dictionary<long, string> adapters)
        {
            DisplayPathInfo dpi = new DisplayPathInfo();
            string adapter;
            long key = ToKey(p.targetInfo.adapterId);
            // On a cache miss the name is fetched and stored; a failed lookup stores String.Empty,
            // and that is reused for the rest of the call.
            if (!adapters.TryGetValue(key, out adapter))
            {
                adapter = GetAdapterName(p.targetInfo.adapterId);
                adapters.Add(key, adapter);
            }
            dpi.AdapterDevicePath = adapter;
            // Inactive paths get InvalidSourceID. BuildConfig skips these paths, and
            // CallGetAllDisplayPaths uses the marker to prefer an active path.
            dpi.SourceID = ((p.flags & DISPLAYCONFIG_PATH_ACTIVE) != 0) ? p.sourceInfo.id : DisplayPathInfo.InvalidSourceID;
            dpi.TargetID = p.targetInfo.id;
            dpi.IsTargetAvailable = (p.targetInfo.targetAvailable != 0);
            dpi.OutputConnector = ToOutputTechnology(p.targetInfo.outputTechnology);
            // Rotation, Scaling and ScanLineOrdering take the native numbers as they are; only the
            // connector goes through ToOutputTechnology's check for defined values.
            dpi.Rotation = (Rotation)p.targetInfo.rotation;
            dpi.Scaling = (ScalingType)p.targetInfo.scaling;
            dpi.ScanLineOrdering = (ScanlineOrdering)p.targetInfo.scanLineOrdering;
            dpi.RefreshRate = new Rational(p.targetInfo.refreshRate.Numerator, p.targetInfo.refreshRate.Denominator);

            uint idx = p.sourceInfo.modeInfoIdx;
            // The length test also rejects DISPLAYCONFIG_PATH_MODE_IDX_INVALID, and the infoType
            // test makes sure the union is read as the right member.
            if (idx < modes.Length && modes[idx].infoType == DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE)
            {
                DISPLAYCONFIG_SOURCE_MODE sm = modes[idx].sourceMode;
                dpi.SourceMode = new SourceModeInfo(sm.width, sm.height, (ColorFormat)sm.pixelFormat, new PointL(sm.positionX, sm.positionY));
            }
            idx = p.targetInfo.modeInfoIdx;
            if (idx < modes.Length && modes[idx].infoType == DISPLAYCONFIG_MODE_INFO_TYPE_TARGET)
            {
                // SetTargetMode fills in place the TargetModeInfo that dpi already holds, rather
                // than replacing it.
                SetTargetMode(dpi.TargetMode, modes[idx].targetMode);
            }

            // If the name request fails, the existing TargetDevice is kept and only its OutputType
            // is set from the path's connector.
            TargetDeviceName tdn = GetTargetDeviceName(p.targetInfo.adapterId, p.targetInfo.id);
            if (tdn != null)
            {
                dpi.TargetDevice = tdn;
            }
            else
            {
                dpi.TargetDevice.OutputType = dpi.OutputConnector;
            }
            return dpi;
        }

        /// <summary>
        /// SetTargetMode writes into the caller's object instead of returning a new one;
        /// CallGetPreferredMode and ToDisplayPathInfo both depend on this. The ulong pixel rate is
        /// cast to long.
        /// </summary>
        private static void SetTargetMode(TargetModeInfo mode, DISPLAYCONFIG_VIDEO_SIGNAL_INFO signal)
        {
            mode.PixelRate = (long)signal.pixelRate;
            mode.hSyncFreq = new Rational(signal.hSyncFreq.Numerator, signal.hSyncFreq.Denominator);
            mode.vSyncFreq = new Rational(signal.vSyncFreq.Numerator, signal.vSyncFreq.Denominator);
            mode.ActiveSize = new Region2D(signal.activeSize.cx, signal.activeSize.cy);
            mode.TotalSize = new Region2D(signal.totalSize.cx, signal.totalSize.cy);
            mode.VideoStandard = signal.videoStandard;
            mode.ScanLineOrdering = (ScanlineOrdering)signal.scanLineOrdering;
        }

        /// <summary>
        /// Returns null when the request fails. The EDID manufacturer and product ids become zero
        /// when the OS marks them as not valid; the friendly name and device path are passed as
        /// returned.
        /// </summary>
        private static TargetDeviceName GetTargetDeviceName(LUID adapterId, uint targetId)
        {
            DISPLAYCONFIG_TARGET_DEVICE_NAME tn = new DISPLAYCONFIG_TARGET_DEVICE_NAME();
            tn.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
            tn.header.size = (uint)Marshal.SizeOf(typeof(DISPLAYCONFIG_TARGET_DEVICE_NAME));
            tn.header.adapterId = adapterId;
            tn.header.id = targetId;
            if (DisplayConfigGetDeviceInfo(ref tn) != ERROR_SUCCESS)
                return null;

            bool idsValid = (tn.flags & DISPLAYCONFIG_TARGET_EDID_IDS_VALID) != 0;
            return new TargetDeviceName(ToOutputTechnology(tn.outputTechnology),
                                        idsValid ? tn.edidManufactureId : 0u, idsValid ? tn.edidProductCodeId : 0u,
                                        tn.monitorFriendlyDeviceName, tn.monitorDevicePath);
        }

        /// <summary>
        /// <para>Device path of the adapter without the protocol (\\?\): it also names the adapter's key in the storage.</para>
        /// </summary>
        private static string GetAdapterName(LUID adapterId)
        {
            // Returns String.Empty when the request fails. FindAdapter compares this result with a
            // stored AdapterDevicePath, so both must be in the same form without the prefix.
            DISPLAYCONFIG_ADAPTER_NAME an = new DISPLAYCONFIG_ADAPTER_NAME();
            an.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_ADAPTER_NAME;
            an.header.size = (uint)Marshal.SizeOf(typeof(DISPLAYCONFIG_ADAPTER_NAME));
            an.header.adapterId = adapterId;
            if (DisplayConfigGetDeviceInfo(ref an) != ERROR_SUCCESS)
                return String.Empty;
            return an.adapterDevicePath.StartsWith(DevicePathProtocol) ? an.adapterDevicePath.Substring(DevicePathProtocol.Length) : an.adapterDevicePath;
        }

        private static OutputTechnology ToOutputTechnology(uint tech)
        {
            // In the default unchecked context, the cast to int keeps the bit pattern, so
            // 0x80000000 is tested as -2147483648. Any number the enum does not define becomes
            // Unknown.
            return Enum.IsDefined(typeof(OutputTechnology), (int)tech) ? (OutputTechnology)(int)tech : OutputTechnology.Unknown;
        }

        private static long ToKey(LUID luid)
        {
            // HighPart is widened and shifted into the top 32 bits, and the uint LowPart fills the
            // bottom 32 bits, so distinct LUIDs give distinct keys. For example, HighPart 1 and
            // LowPart 5 give 4294967301.
            return ((long)luid.HighPart << 32) | luid.LowPart;
        }
    }
}

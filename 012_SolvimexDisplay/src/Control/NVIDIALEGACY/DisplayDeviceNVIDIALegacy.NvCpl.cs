/*
 * Drives the legacy NVIDIA control panel library nvcpl.dll through delegates bound at run time, in
 * order to describe and switch displays. The constructor loads the library and binds four exports.
 * It marks the device supported only when the three required exports exist and at least one
 * connected device string is reported; otherwise it releases everything. Device strings from
 * NvCplGetConnectedDevicesString become DisplayPathInfo objects whose TargetID is a single CRT or
 * DFP mask bit on one fixed adapter path, and DeviceMaskToString maps such a path back to its
 * string. The current state is filled per active device from NvGetDisplayInfo, and switching
 * builds a dtcfgex "setview" command.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Solvimex.Display.NativeAPIInterface;
using Solvimex.Display.DataType;
using Solvimex.Display.Control.NVIDIA;

namespace Solvimex.Display.Control.NVIDIALEGACY
{
    //--------------------------------------------
    // NVIDIA Control Panel API (nvcpl.dll, NvPanelApi.h)
    //--------------------------------------------

    /// <summary>
    /// <para>NVDISPLAYINFO of NvGetDisplayInfo (the members that this class reads carry short names).</para>
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct tagNVDISPLAYINFO
    {
        /// <summary>
        /// The field order and the fixed string lengths define the marshalled layout, so moving or
        /// resizing a field shifts every later field as the native side reads it.
        /// </summary>
        public uint cbSize;
        public uint dwInputFields1;
        public uint flags;                      // dwOutputFields1 (NVDISPLAYINFO1_*)
        public uint dwInputFields2;
        public uint dwOutputFields2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szWindowsDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szAdapterName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szDriverVersion;
        public int nDisplayMode;                // NVDISPLAYMODE
        public uint dwWindowsMonitorNumber;
        public int nDisplayHeadIndex;
        public int bDisplayIsPrimary;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szVendorName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szModelName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szGenericName;
        public uint dwUniqueId;
        public int nDisplayType;                // NVDISPLAYTYPE
        public uint mmDisplayWidth;
        public uint mmDisplayHeight;
        public float fGammaCharacteristic;
        public uint activeWidth;                // dwOptimalPelsWidth
        public uint activeHeight;               // dwOptimalPelsHeight
        public uint dwOptimalDisplayFrequency;
        public uint dwMaximumSafePelsWidth;
        public uint dwMaximumSafePelsHeight;
        public uint dwMaximumSafeDisplayFrequency;
        public uint depth;                      // dwBitsPerPel
        public uint width;                      // dwPelsWidth
        public uint height;                     // dwPelsHeight
        public uint freq;                       // dwDisplayFrequency
        public int x;                           // rcDisplayRect.left
        public int y;                           // rcDisplayRect.top
        public int right;                       // rcDisplayRect.right
        public int bottom;                      // rcDisplayRect.bottom
        public uint visibleWidth;               // dwVisiblePelsWidth
        public uint visibleHeight;              // dwVisiblePelsHeight
        public uint rotation;                   // dwDegreesRotation
        public int nTvFormat;                   // NVTVFORMAT
        public int gpuscale;                    // nDfpScaling (NVDFPSCALING)
        public uint dwTVConnectorTypes;
        public uint dwCurrentConnectorType;
        public uint dwBoardType;
        public uint dwDisplayInstance;
        public uint dwDisplayInstanceCount;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szProductName;
    }

    /// <summary>
    /// Signatures of the nvcpl.dll exports that GetNvCplFunction binds; the calling convention and
    /// Ansi string marshalling must match the exports.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    internal delegate uint fdtcfgex(StringBuilder lpszCmdLine);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate uint fGetdtcfgLastError();

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    internal delegate bool fNvGetDisplayInfo(string pszDeviceMoniker, ref tagNVDISPLAYINFO pDisplayInfo);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    internal delegate bool fNvCplGetConnectedDevicesString(StringBuilder lpszTextBuffer, uint cbTextBuffer, bool bOnlyActive);

    /// <summary>
    /// <para>Implementation class of NVIDIA DisplayDevice: the part that drives nvcpl.dll.</para>
    /// </summary>
    internal partial class DisplayDeviceNVIDIALegacy
    {
        /// <summary>
        /// Each delegate is null when its export is missing, and all four are cleared when the
        /// device ends up unsupported.
        /// </summary>
        private fdtcfgex dtcfgex;
        private fGetdtcfgLastError GetdtcfgLastError;
        private fNvGetDisplayInfo NvGetDisplayInfo;
        private fNvCplGetConnectedDevicesString NvCplGetConnectedDevicesString;

        //--------------------------------------------
        // Constructor
        //--------------------------------------------
        /// <summary>
        /// <para>Load nvcpl.dll; supported when it reports a connected display.</para>
        /// </summary>
        public DisplayDeviceNVIDIALegacy()
        {
            this.gpuType = GPUType.nVIDIA;
            this.ddNVIDIA = new DisplayDeviceNVIDIA();

            try
            {
                // Any exception thrown while loading, binding or querying leaves isSupported
                // false, which sends control to the cleanup below.
                this.hNvCplLib = nativeWindows.LoadLibrary("nvcpl.dll");
                if (this.hNvCplLib != IntPtr.Zero)
                {
                    this.referencLibCnt++;
                    dtcfgex = GetNvCplFunction<fdtcfgex>("dtcfgex");
                    GetdtcfgLastError = GetNvCplFunction<fGetdtcfgLastError>("GetdtcfgLastError");
                    NvGetDisplayInfo = GetNvCplFunction<fNvGetDisplayInfo>("NvGetDisplayInfo");
                    NvCplGetConnectedDevicesString = GetNvCplFunction<fNvCplGetConnectedDevicesString>("NvCplGetConnectedDevicesString");

                    // GetdtcfgLastError is optional; SetDisplayDeviceOnly checks it for null
                    // before calling it.
                    if (dtcfgex != null && NvGetDisplayInfo != null && NvCplGetConnectedDevicesString != null)
                    {
                        this.isSupported = (GetDeviceStrings(false).Count > 0);
                    }
                }
            }
            catch (Exception)
            {
                this.isSupported = false;
            }

            // After this cleanup every override returns NotSupport, so none of them touches the
            // cleared delegates.
            if (!this.isSupported)
            {
                dtcfgex = null;
                GetdtcfgLastError = null;
                NvGetDisplayInfo = null;
                NvCplGetConnectedDevicesString = null;
                FreeNvidiaLibrary();
                this.ddNVIDIA.Dispose();
                this.ddNVIDIA = null;
            }
        }

        //--------------------------------------------
        // Override Member
        //--------------------------------------------
        /// <summary>
        /// <para>Get current path/mode set from the active devices (Implements CallGetCurrentDisplay in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // Only active devices are read here, and i counts every device string, including
            // rejected ones, so the SourceIDs taken from i may have gaps.
            List<string> devs = GetDeviceStrings(true);
            for (int i = 0; i < devs.Count; i++)
            {
                DisplayPathInfo dpi = NewDisplayPathInfo(devs[i]);
                if (dpi == null)
                    continue;

                tagNVDISPLAYINFO info = new tagNVDISPLAYINFO();
                // cbSize tells the library which structure size it is filling, and the all-ones
                // input masks request every field.
                info.cbSize = (uint)Marshal.SizeOf(typeof(tagNVDISPLAYINFO));
                info.dwInputFields1 = 0xFFFFFFFF;   // NVDISPLAYINFO1_ALL
                info.dwInputFields2 = 0xFFFFFFFF;   // NVDISPLAYINFO2_ALL
                // One failed query ends the whole call with Fail instead of skipping that device.
                if (!NvGetDisplayInfo(devs[i], ref info))
                    return DisplayErrorCode.Fail;

                ConvertNvDisplayInfoToDisplayPathInfo(ref info, ref dpi);
                // Clone: the heads share one Windows monitor (source).
                dpi.SourceID = ((info.flags & 0x00000010) != 0 && info.dwWindowsMonitorNumber > 0)
                               ? info.dwWindowsMonitorNumber - 1
                               : (uint)i;
                item.Add(dpi);
            }

            item.IsUseNativeMethod = true;
            // The topology is computed only after every path has been added, because it depends on
            // the whole item.
            item.TopologyId = DisplayDeviceBase.CalcTopology(item);
            flag = flag | DisplayProcFlag.GetDevice | DisplayProcFlag.GetResolution;

            return (item.Count > 0) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Get all connected devices (Implements CallGetAllDisplayPaths in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetAllDisplayPaths(ref DisplayItem item)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // Connected but inactive devices are included, and their SourceID stays
            // InvalidSourceID as set by NewDisplayPathInfo.
            foreach (string dev in GetDeviceStrings(false))
            {
                DisplayPathInfo dpi = NewDisplayPathInfo(dev);
                if (dpi != null)
                {
                    item.Add(dpi);
                }
            }

            if (item.Count == 0)
                return DisplayErrorCode.Fail;

            item.IsUseNativeMethod = true;
            item.Sort(GetComparerForIndexing());
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Queries the keys of the stored items whose devices are all connected (Implements CallGetAvailableDisplays in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetAvailableDisplays(QueryMultiPath queryMultiPath, ref List<String> keys)
        {
            return GetConnectedItemKeys(queryMultiPath, ref keys);
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------
        /// <summary>
        /// <para>Switch the devices by dtcfgex "setview" (standard, clone or dualview).</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <param name="flag">SetDevice is added when applied.</param>
        /// <returns>success, error, fail</returns>
        private DisplayErrorCode SetDisplayDeviceOnly(DisplayItem item, ref DisplayProcFlag flag)
        {
            List<string> devs = new List<string>();
            List<uint> sources = new List<uint>();

            // Paths without a source are not part of the requested view; a path that does not map
            // to this adapter rejects the whole item with NotSupport.
            foreach (DisplayPathInfo path in item)
            {
                if (path.SourceID == DisplayPathInfo.InvalidSourceID)
                    continue;

                string dev = DeviceMaskToString(path);
                if (dev == null)
                    return DisplayErrorCode.NotSupport;   // not a path of this adapter

                // the display at (0,0) is the primary
                bool primary = (path.SourceMode != null && path.SourceMode.Position.X == 0 && path.SourceMode.Position.Y == 0);
                // The device at (0,0) is inserted at the front so that it leads the device list in
                // the command; the other devices keep their order.
                devs.Insert(primary ? 0 : devs.Count, dev);
                if (!sources.Contains(path.SourceID))
                    sources.Add(path.SourceID);
            }

            if (devs.Count == 0)
                return DisplayErrorCode.NotSupport;
            if (devs.Count > 2)
                return DisplayErrorCode.Fail;  // at most only 2 monitor.

            // Two or more distinct sources give "dualview", two devices on one source give
            // "clone", and one device gives "standard"; for example, DA on source 0 at (0,0) with
            // AA on source 1 produces "setview 1 dualview DA AA".
            string mode = (sources.Count > 1) ? "dualview" : ((devs.Count > 1) ? "clone" : "standard");
            StringBuilder cmd = new StringBuilder("setview 1 " + mode + " " + String.Join(" ", devs.ToArray()));
            dtcfgex(cmd);
            // Failure is detected only through GetdtcfgLastError; when that export is absent, the
            // step counts as applied.
            if (GetdtcfgLastError != null && GetdtcfgLastError() != 0)
                return DisplayErrorCode.Fail;

            flag = flag | DisplayProcFlag.SetDevice;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Get a function of nvcpl.dll, null if it has none.</para>
        /// </summary>
        private T GetNvCplFunction<T>(string name) where T : class
        {
            // Requires hNvCplLib to be loaded; a missing export returns null, so callers test each
            // delegate before use.
            IntPtr proc = nativeWindows.GetProcAddress(this.hNvCplLib, name);
            if (proc == IntPtr.Zero)
                return null;
            return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
        }

        /// <summary>
        /// <para>The device strings (for example "AA", "DA") of the connected or active devices.</para>
        /// </summary>
        private List<string> GetDeviceStrings(bool onlyActive)
        {
            List<string> result = new List<string>();
            // The builder's capacity is passed as the buffer size, so the library writes at most
            // 1024 characters.
            StringBuilder buffer = new StringBuilder(1024);

            // A false return gives an empty list, which the constructor treats as unsupported.
            if (NvCplGetConnectedDevicesString(buffer, (uint)buffer.Capacity, onlyActive))
            {
                // Commas, spaces and semicolons all separate entries, and empty pieces are
                // dropped, so "AA, DA" yields AA and DA.
                foreach (string dev in buffer.ToString().Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    result.Add(dev.Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// <para>A path of a device string: adapter "nv0"+"0", TargetID the NV_TARGET_DEVICE_MASK bit; null if not a CRT/DFP.</para>
        /// </summary>
        private DisplayPathInfo NewDisplayPathInfo(string dev)
        {
            int targetid;
            OutputTechnology tech;

            // Strings that fail to parse, and indexes above 3, are rejected because
            // DeviceMaskToString only maps indexes 0 to 3 back to strings.
            if (!ParseDeviceStr(dev, out targetid, out tech) || targetid > 3)
                return null;

            DisplayPathInfo dpi = new DisplayPathInfo();
            // Every path uses adapter index 0 with NVSignature, so DeviceMaskToString recognises
            // only paths built here.
            dpi.AdapterDevicePath = MakeAdapterDevicePath(0, NVSignature);
            // HD15 outputs use the CRT0 mask and every other output uses DFP0, shifted left by the
            // index; for example, HD15 with index 2 gives CRT0 << 2, which DeviceMaskToString maps
            // back to "AC".
            dpi.TargetID = (uint)((tech == OutputTechnology.HD15) ? NV_TARGET_DEVICE_MASK.NV_DEVMASK_CRT0
                                                                  : NV_TARGET_DEVICE_MASK.NV_DEVMASK_DFP0) << targetid;
            dpi.SourceID = DisplayPathInfo.InvalidSourceID;
            dpi.IsTargetAvailable = true;
            dpi.OutputConnector = tech;

            TargetDeviceName tdn = new TargetDeviceName();
            // TargetDevice is set only when the name lookup succeeds, and its OutputType is
            // overwritten with the parsed technology.
            if (GetTargetDeviceName(dpi, ref tdn))
            {
                tdn.OutputType = tech;
                dpi.TargetDevice = tdn;
            }
            return dpi;
        }

        /// <summary>
        /// <para>The device string of a path of this adapter ("A"/"D" and the index letter), null if none.</para>
        /// </summary>
        private string DeviceMaskToString(DisplayPathInfo path)
        {
            if (path.AdapterDevicePath != MakeAdapterDevicePath(0, NVSignature))
                return null;

            // A match requires TargetID to equal exactly one shifted mask, so a combined mask
            // returns null; for example, DFP0 << 1 gives "DB".
            for (int i = 0; i < 4; i++)
            {
                if (path.TargetID == ((uint)NV_TARGET_DEVICE_MASK.NV_DEVMASK_CRT0 << i))
                    return "A" + (char)('A' + i);
                if (path.TargetID == ((uint)NV_TARGET_DEVICE_MASK.NV_DEVMASK_DFP0 << i))
                    return "D" + (char)('A' + i);
            }
            return null;
        }
    }
}

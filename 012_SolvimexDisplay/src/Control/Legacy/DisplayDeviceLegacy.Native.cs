/*
 * Implements the display-device operations through classic GDI. Every operation re-enumerates the
 * adapters with EnumDisplayDevices and treats a path's SourceID as an index into that list.
 * Reading builds one DisplayPathInfo per desktop-attached, non-mirroring device from its current
 * DEVMODE. Setting stages a DEVMODE for each affected device in the registry with CDS_NORESET,
 * then applies all of them with one null call. Gamma is read and written through a device context
 * created for the device name, as one flat 3 x 256 ushort ramp.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.Color;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.DataType;
using Solvimex.Display.NativeAPIInterface;

namespace Solvimex.Display.Control.Legacy
{
    /// <summary>
    /// <para>Implementation class of Legacy API: the GDI display devices (EnumDisplayDevices / ChangeDisplaySettingsEx).</para>
    /// <para>The SourceID of a path is the index of its display device (\\.\DISPLAYn) in EnumDisplayDevices.</para>
    /// </summary>
    internal partial class DisplayDeviceLegacy
    {
        //--------------------------------------------
        // Windows API (winuser.h, wingdi.h)
        //--------------------------------------------
        private const uint EDD_GET_DEVICE_INTERFACE_NAME = 0x00000001;
        private const uint DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x00000001;
        private const uint DISPLAY_DEVICE_MIRRORING_DRIVER = 0x00000008;
        private const uint ENUM_CURRENT_SETTINGS = 0xFFFFFFFF;
        private const uint ENUM_REGISTRY_SETTINGS = 0xFFFFFFFE;
        private const uint DM_POSITION = 0x00000020;
        private const uint DM_DISPLAYORIENTATION = 0x00000080;
        private const uint DM_BITSPERPEL = 0x00040000;
        private const uint DM_PELSWIDTH = 0x00080000;
        private const uint DM_PELSHEIGHT = 0x00100000;
        private const uint DM_DISPLAYFREQUENCY = 0x00400000;
        private const uint CDS_UPDATEREGISTRY = 0x00000001;
        private const uint CDS_TEST = 0x00000002;
        private const uint CDS_SET_PRIMARY = 0x00000010;
        private const uint CDS_NORESET = 0x10000000;
        private const int DISP_CHANGE_SUCCESSFUL = 0;
        private const int GAMMA_RAMP_SIZE = 256;

        /// <summary>
        /// cb must hold the marshaled size before each EnumDisplayDevices call, and
        /// NewDisplayDevice sets it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public uint cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public uint StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        // DEVMODEW (display part of the union: dmPosition, dmDisplayOrientation, dmDisplayFixedOutput)
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            /// <summary>
            /// dmSize must equal the marshaled size of this struct, and NewDevMode sets it.
            /// </summary>
            public ushort dmSize;
            public ushort dmDriverExtra;
            public uint dmFields;
            /// <summary>
            /// These four fields take the place of the printer fields in the native union. Both
            /// layouts are 16 bytes, so the struct size still matches DEVMODEW.
            /// </summary>
            public int dmPositionX;
            public int dmPositionY;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;
        }

        [DllImport("user32.dll", EntryPoint = "EnumDisplayDevicesW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "EnumDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumDisplaySettingsEx(string lpszDeviceName, uint iModeNum, ref DEVMODE lpDevMode, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

        /// <summary>
        /// This overload takes IntPtr so a null DEVMODE can be passed. With all arguments null, it
        /// applies the settings already staged in the registry.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int ChangeDisplaySettingsEx(string lpszDeviceName, IntPtr lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

        [DllImport("gdi32.dll", EntryPoint = "CreateDCW", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern IntPtr CreateDC(string pwszDriver, string pwszDevice, string pszPort, IntPtr pdm);

        [DllImport("gdi32.dll", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// The ramp buffer is WORD[3][256] flattened to 768 ushorts, in the order red, green, blue.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceGammaRamp", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetDeviceGammaRamp(IntPtr hdc, [Out] ushort[] lpRamp);

        [DllImport("gdi32.dll", EntryPoint = "SetDeviceGammaRamp", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetDeviceGammaRamp(IntPtr hdc, [In] ushort[] lpRamp);

        //--------------------------------------------
        // Constructor
        //--------------------------------------------
        /// <summary>
        /// <para>Load GDI API; supported when it is loaded.</para>
        /// </summary>
        public DisplayDeviceLegacy()
        {
            this.gpuType = GPUType.Legacy;
            try
            {
                // The handle only decides isSupported, and a load exception also counts as
                // unsupported.
                this.hGDIApi = nativeWindows.LoadLibrary("gdi32.dll");
            }
            catch (Exception)
            {
                this.hGDIApi = IntPtr.Zero;
            }
            this.isSupported = (this.hGDIApi != IntPtr.Zero);
        }

        //--------------------------------------------
        // Override Member
        //--------------------------------------------
        /// <summary>
        /// <para>Set Preference of the Display Device (Implements CallSetCurrentDisplay in DiplayDeviceBase.)</para>
        /// <para>Attaches the display device of each source of the item, detaches the others, then applies all at once.</para>
        /// </summary>
        /// <param name="item">target item data.</param>
        /// <returns>success, error, fail</returns>
        protected internal override DisplayErrorCode CallSetCurrentDisplay(DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            List<DISPLAY_DEVICE> devices = GetDisplayDevices();
            // Sorted by SourceID, keeping the first path for each source. Duplicate sources and
            // InvalidSourceID paths are skipped. A SourceID beyond the current device list fails
            // the call before any setting is touched.
            SortedDictionary<uint, DisplayPathInfo> sources = new SortedDictionary<uint, DisplayPathInfo>();
            foreach (DisplayPathInfo path in item)
            {
                if (path.SourceID == DisplayPathInfo.InvalidSourceID || sources.ContainsKey(path.SourceID))
                    continue;
                if (path.SourceID >= devices.Count)
                    return DisplayErrorCode.Fail;
                sources.Add(path.SourceID, path);
            }
            if (sources.Count == 0)
                return DisplayErrorCode.Fail;

            // Changes are collected first and written only after every requested device passes its
            // CDS_TEST check, so a failed test leaves the display settings as they were.
            List<KeyValuePair<string, DEVMODE>> changes = new List<KeyValuePair<string, DEVMODE>>();
            List<uint> flags = new List<uint>();
            for (int i = 0; i < devices.Count; i++)
            {
                DisplayPathInfo path;
                DEVMODE dm = NewDevMode();
                bool attached = (devices[i].StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0;
                // CDS_NORESET stores the change in the registry without applying it. The null call
                // after the loop applies every stored change together.
                uint cds = CDS_UPDATEREGISTRY | CDS_NORESET;

                if (sources.TryGetValue((uint)i, out path))
                {
                    if (item.IsSourceResolution)
                    {
                        SetDevMode(ref dm, path);
                    }
                    else
                    {
                        // 解像度の指定がなければ今の(未接続なら登録済みの)モードで位置だけ変える
                        if (!EnumDisplaySettingsEx(devices[i].DeviceName, attached ? ENUM_CURRENT_SETTINGS : ENUM_REGISTRY_SETTINGS, ref dm, 0))
                            return DisplayErrorCode.Fail;
                        // Replacing dmFields means only width, height, depth and, below, position
                        // are requested from the enumerated mode.
                        dm.dmFields = DM_PELSWIDTH | DM_PELSHEIGHT | DM_BITSPERPEL;
                    }
                    dm.dmFields |= DM_POSITION;
                    dm.dmPositionX = path.SourceMode.Position.X;
                    dm.dmPositionY = path.SourceMode.Position.Y;
                    // The path at (0, 0) becomes primary. For example, source 1 at (0, 0) and
                    // source 0 at (1920, 0) make device 1 primary.
                    if (dm.dmPositionX == 0 && dm.dmPositionY == 0)
                    {
                        cds |= CDS_SET_PRIMARY;
                    }
                    // 適用する前に設定できるかを確かめる
                    if (ChangeDisplaySettingsEx(devices[i].DeviceName, ref dm, IntPtr.Zero, CDS_TEST, IntPtr.Zero) != DISP_CHANGE_SUCCESSFUL)
                        return DisplayErrorCode.Fail;
                }
                else if (attached && (devices[i].StateFlags & DISPLAY_DEVICE_MIRRORING_DRIVER) == 0)
                {
                    // 外すデバイスは大きさ0にする
                    dm.dmFields = DM_POSITION | DM_PELSWIDTH | DM_PELSHEIGHT;
                }
                else
                {
                    // Devices the item does not use that are mirroring drivers or already off the
                    // desktop need no change.
                    continue;
                }
                // Reached for each source of the item, and for each attached non-mirroring device
                // the item does not name. The latter keep NewDevMode's zero width, height and
                // position, which detaches them.
                changes.Add(new KeyValuePair<string, DEVMODE>(devices[i].DeviceName, dm));
                flags.Add(cds);
            }

            // A failure here returns before the apply step below, so entries already written stay
            // staged in the registry but are not applied.
            for (int i = 0; i < changes.Count; i++)
            {
                DEVMODE dm = changes[i].Value;
                if (ChangeDisplaySettingsEx(changes[i].Key, ref dm, IntPtr.Zero, flags[i], IntPtr.Zero) != DISP_CHANGE_SUCCESSFUL)
                    return DisplayErrorCode.Fail;
            }
            // 登録した変更をまとめて適用する
            if (ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero) != DISP_CHANGE_SUCCESSFUL)
                return DisplayErrorCode.Fail;

            // Reports that layout and resolution were both set and applied in this one call.
            flag |= DisplayProcFlag.SetDevice | DisplayProcFlag.SetResolution | DisplayProcFlag.ConfirmChangesDone;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Set primary display resolution (Implements CallSetPrimaryResolution in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="item">target item data: the path at (0, 0) is the primary.</param>
        /// <returns>success, error, fail</returns>
        protected override DisplayErrorCode CallSetPrimaryResolution(DisplayItem item)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            List<DISPLAY_DEVICE> devices = GetDisplayDevices();
            foreach (DisplayPathInfo path in item)
            {
                // Only the first path at (0, 0) is applied. If no path is at the origin, the call
                // returns Fail.
                if (path.SourceMode.Position.X != 0 || path.SourceMode.Position.Y != 0)
                    continue;
                if (path.SourceID >= devices.Count)
                    return DisplayErrorCode.Fail;

                DEVMODE dm = NewDevMode();
                SetDevMode(ref dm, path);
                // Written without CDS_NORESET, so the mode takes effect at once and needs no
                // separate apply call.
                return (ChangeDisplaySettingsEx(devices[(int)path.SourceID].DeviceName, ref dm, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero) == DISP_CHANGE_SUCCESSFUL)
                    ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
            }
            return DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Get the display devices attached to the desktop and their current settings (Implements CallGetCurrentDisplay in DiplayDeviceBase.)</para>
        /// </summary>
        protected override DisplayErrorCode CallGetCurrentDisplay(ref DisplayItem item, ref DisplayProcFlag flag)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            List<DISPLAY_DEVICE> devices = GetDisplayDevices();
            for (int i = 0; i < devices.Count; i++)
            {
                DISPLAY_DEVICE dd = devices[i];
                DEVMODE dm = NewDevMode();
                // Skipped devices produce no path, but i still advances. SourceID therefore keeps
                // the full enumeration index that the setters look up.
                if ((dd.StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) == 0 || (dd.StateFlags & DISPLAY_DEVICE_MIRRORING_DRIVER) != 0)
                    continue;
                if (!EnumDisplaySettingsEx(dd.DeviceName, ENUM_CURRENT_SETTINGS, ref dm, 0))
                    continue;

                DisplayPathInfo path = new DisplayPathInfo();
                path.AdapterDevicePath = dd.DeviceID;
                path.SourceID = (uint)i;
                // TargetID reuses the device index, since this API has no separate target
                // numbering.
                path.TargetID = (uint)i;
                path.IsTargetAvailable = true;
                path.OutputConnector = OutputTechnology.Unknown;
                // The GDI orientation 0..3 is shifted up by one into Rotation, and SetDevMode
                // subtracts one when writing it back.
                path.Rotation = (Rotation)(dm.dmDisplayOrientation + 1);
                // GDI reports whole hertz, so the rate has denominator 1, and 60 becomes 60/1.
                path.RefreshRate = new Rational(dm.dmDisplayFrequency, 1);
                path.SourceMode = new SourceModeInfo(dm.dmPelsWidth, dm.dmPelsHeight, ToColorFormat(dm.dmBitsPerPel),
                                                     new PointL(dm.dmPositionX, dm.dmPositionY));
                path.TargetMode.ActiveSize = new Region2D(dm.dmPelsWidth, dm.dmPelsHeight);
                path.TargetMode.vSyncFreq = path.RefreshRate;

                // モニターのデバイスパスはレジストリのEDIDの場所を示す
                DISPLAY_DEVICE monitor = NewDisplayDevice();
                // Querying with the adapter name and index 0 returns its first monitor. If none is
                // found, TargetDevice is left unset.
                if (EnumDisplayDevices(dd.DeviceName, 0, ref monitor, EDD_GET_DEVICE_INTERFACE_NAME))
                {
                    path.TargetDevice = new TargetDeviceName(OutputTechnology.Unknown, 0, 0, monitor.DeviceString, monitor.DeviceID);
                }
                item.Add(path);
            }
            // Fails when no path is in the item after the scan.
            if (item.Count == 0)
                return DisplayErrorCode.Fail;

            // The topology ID is derived from the collected paths only after all of them are
            // added.
            item.TopologyId = DisplayDeviceBase.CalcTopology(item);
            flag |= DisplayProcFlag.GetDevice | DisplayProcFlag.GetResolution;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Set Gamma Ramp. (Implements CallSetGammaRamp in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[in]display path information with the gamma table (or the colors) to set.</param>
        protected override DisplayErrorCode CallSetGammaRamp(DisplayPathInfo path)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            // A detached or out-of-range source gives a null name, and the call returns Fail
            // without opening a device context.
            string name = GetDeviceName(path);
            return (name != null) ? SetDeviceGammaRamp(name, path) : DisplayErrorCode.Fail;
        }

        /// <summary>
        /// <para>Get Gamma Ramp. (Implements CallGetGammaRamp in DiplayDeviceBase.)</para>
        /// </summary>
        /// <param name="path">[out]display path information that gamma ramp is got.</param>
        protected override DisplayErrorCode CallGetGammaRamp(ref DisplayPathInfo path)
        {
            if (!this.isSupported)
                return DisplayErrorCode.NotSupport;

            string name = GetDeviceName(path);
            return (name != null) ? GetDeviceGammaRamp(name, ref path) : DisplayErrorCode.Fail;
        }

        //--------------------------------------------
        // Proprietary Member (Non-Override)
        //--------------------------------------------
        /// <summary>
        /// <para>Set the gamma ramp of a GDI display device: the path's gamma table, else the ramp of its colors.</para>
        /// </summary>
        internal static DisplayErrorCode SetDeviceGammaRamp(string deviceName, DisplayPathInfo path)
        {
            // Each of the first three channel arrays must have exactly 256 entries, or nothing is
            // written to the device.
            ushort[][] channels = GammaRampUInt16.GetGammaRamps(path.TargetMode, GAMMA_RAMP_SIZE);

            // WORD[3][256]
            ushort[] ramp = new ushort[GAMMA_RAMP_SIZE * 3];
            for (int ch = 0; ch < 3; ch++)
            {
                if (channels[ch] == null || channels[ch].Length != GAMMA_RAMP_SIZE)
                    return DisplayErrorCode.Fail;
                // Channel ch goes to offset ch * 256, so green fills entries 256..511 and blue
                // fills 512..767.
                Array.Copy(channels[ch], 0, ramp, ch * GAMMA_RAMP_SIZE, GAMMA_RAMP_SIZE);
            }

            // Using the device name as both driver and device opens a DC for that one display. The
            // finally block deletes it even when the set fails.
            IntPtr hdc = CreateDC(deviceName, deviceName, null, IntPtr.Zero);
            if (hdc == IntPtr.Zero)
                return DisplayErrorCode.Fail;
            try
            {
                return SetDeviceGammaRamp(hdc, ramp) ? DisplayErrorCode.Success : DisplayErrorCode.Fail;
            }
            finally
            {
                DeleteDC(hdc);
            }
        }

        /// <summary>
        /// <para>Get the gamma ramp of a GDI display device into the path's gamma table.</para>
        /// </summary>
        internal static DisplayErrorCode GetDeviceGammaRamp(string deviceName, ref DisplayPathInfo path)
        {
            ushort[] ramp = new ushort[GAMMA_RAMP_SIZE * 3];
            IntPtr hdc = CreateDC(deviceName, deviceName, null, IntPtr.Zero);
            if (hdc == IntPtr.Zero)
                return DisplayErrorCode.Fail;
            try
            {
                // The DC is freed before the table is built, so no handle stays open past the
                // read.
                if (!GetDeviceGammaRamp(hdc, ramp))
                    return DisplayErrorCode.Fail;
            }
            finally
            {
                DeleteDC(hdc);
            }

            // The flat buffer is split back in the same red, green, blue order the setter writes,
            // and IsUseGammaTable is set together with the table.
            GammaArray table = new GammaArray();
            table.Red = new ushort[GAMMA_RAMP_SIZE];
            table.Green = new ushort[GAMMA_RAMP_SIZE];
            table.Blue = new ushort[GAMMA_RAMP_SIZE];
            Array.Copy(ramp, 0, table.Red, 0, GAMMA_RAMP_SIZE);
            Array.Copy(ramp, GAMMA_RAMP_SIZE, table.Green, 0, GAMMA_RAMP_SIZE);
            Array.Copy(ramp, GAMMA_RAMP_SIZE * 2, table.Blue, 0, GAMMA_RAMP_SIZE);
            path.TargetMode.GammaTable = table;
            path.TargetMode.IsUseGammaTable = true;
            return DisplayErrorCode.Success;
        }

        /// <summary>
        /// <para>Display devices in the order of EnumDisplayDevices (the index is the SourceID).</para>
        /// </summary>
        private static List<DISPLAY_DEVICE> GetDisplayDevices()
        {
            List<DISPLAY_DEVICE> devices = new List<DISPLAY_DEVICE>();
            DISPLAY_DEVICE dd = NewDisplayDevice();
            // Enumeration stops at the first index the API rejects. A fresh struct each round
            // resets every field, including cb, and the list keeps its own copy of each value.
            for (uint i = 0; EnumDisplayDevices(null, i, ref dd, 0); i++)
            {
                devices.Add(dd);
                dd = NewDisplayDevice();
            }
            return devices;
        }

        /// <summary>
        /// <para>Name of the attached display device of the path's source.</para>
        /// </summary>
        private static string GetDeviceName(DisplayPathInfo path)
        {
            // Enumerates again on each call, so the SourceID is resolved against the current
            // device order.
            List<DISPLAY_DEVICE> devices = GetDisplayDevices();
            if (path.SourceID < devices.Count && (devices[(int)path.SourceID].StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0)
            {
                return devices[(int)path.SourceID].DeviceName;
            }
            return null;
        }

        private static DISPLAY_DEVICE NewDisplayDevice()
        {
            DISPLAY_DEVICE dd = new DISPLAY_DEVICE();
            dd.cb = (uint)Marshal.SizeOf(typeof(DISPLAY_DEVICE));
            return dd;
        }

        private static DEVMODE NewDevMode()
        {
            DEVMODE dm = new DEVMODE();
            dm.dmSize = (ushort)Marshal.SizeOf(typeof(DEVMODE));
            return dm;
        }

        /// <summary>
        /// <para>Source mode, refresh rate and rotation of the path.</para>
        /// </summary>
        private static void SetDevMode(ref DEVMODE dm, DisplayPathInfo path)
        {
            // DM_DISPLAYORIENTATION is always requested, so the path's rotation is applied
            // together with the mode.
            dm.dmFields = DM_PELSWIDTH | DM_PELSHEIGHT | DM_BITSPERPEL | DM_DISPLAYORIENTATION;
            dm.dmPelsWidth = path.SourceMode.Width;
            dm.dmPelsHeight = path.SourceMode.Height;
            switch (path.SourceMode.PixelFormat)
            {
                case ColorFormat._8bpp: dm.dmBitsPerPel = 8; break;
                case ColorFormat._16bpp: dm.dmBitsPerPel = 16; break;
                case ColorFormat._24bpp: dm.dmBitsPerPel = 24; break;
                // Any other format, including 32-bit and unknown formats, is requested as 32 bits
                // per pixel.
                default: dm.dmBitsPerPel = 32; break;
            }
            // DMDO_DEFAULT(0) .. DMDO_270(3)
            dm.dmDisplayOrientation = (path.Rotation <= Rotation.Rotate0) ? 0u : (uint)path.Rotation - 1;
            // A rounded rate of 0 leaves DM_DISPLAYFREQUENCY out of dmFields, so no frequency is
            // requested.
            if (path.RefreshRate.RefreshRateRounded > 0)
            {
                dm.dmFields |= DM_DISPLAYFREQUENCY;
                dm.dmDisplayFrequency = path.RefreshRate.RefreshRateRounded;
            }
        }

        private static ColorFormat ToColorFormat(uint bitsPerPel)
        {
            switch (bitsPerPel)
            {
                case 8: return ColorFormat._8bpp;
                case 16: return ColorFormat._16bpp;
                case 24: return ColorFormat._24bpp;
                case 32: return ColorFormat._32bpp;
                // Any depth other than 8, 16, 24 or 32 maps to Unknown.
                default: return ColorFormat.Unknown;
            }
        }
    }
}

/*
 * Declares the CUI COM interface, its constants and the sequential structures exchanged with it,
 * and wraps the COM server in IntelCUIWrapper. The wrapper creates the server from a ProgID. Its
 * GUID-keyed data calls all go through CallData, which copies a structure to unmanaged memory,
 * passes its size and pointer to the COM method, and copies the result back only on success. MCCS
 * calls open a handle, use it once and close it. A call counts as successful only when the
 * returned HRESULT is 0 and, where the method has one, the dwError value equals IGFX_SUCCESS.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
namespace Solvimex.Display.Control.Intel
{
    /// <summary>
    /// Intel Common User Interface (CUI SDK, igfxext) の COM インターフェース ICUIExternal8
    /// vtable の順に並べる (使わないメソッドも順番を保つために宣言する)
    /// </summary>
    [ComImport, SuppressUnmanagedCodeSecurity]
    [Guid("F932C038-6484-45CA-8FA1-7C8C279F7AEE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICUIExternal8
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT as an int instead of throwing, so the wrapper
        /// compares it with 0 itself.
        /// </summary>
        [PreserveSig] int EnumActiveDevices([MarshalAs(UnmanagedType.BStr)] string bstrDeviceName, uint dwDeviceIndex, out uint uidMonitor, ref uint dwDeviceType);
        [PreserveSig] int GetConfiguration(ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
        [PreserveSig] int SupportedEvents(uint uidMonitor, out uint dwEvents);
        [PreserveSig] int RegisterEvent([MarshalAs(UnmanagedType.BStr)] string bstrEventName, uint uidMonitor, uint dwEventMask, out uint dwEventID, out uint dwError);
        [PreserveSig] int RegisterNotify(IntPtr pNotify, uint uidMonitor, uint dwEventMask, out uint dwEventID, out uint dwError);
        [PreserveSig] int DeRegisterEvent(uint dwEventID, out uint dwError);
        [PreserveSig] int DeRegisterNotify(uint dwEventID, out uint dwError);
        [PreserveSig] int SetConfiguration(ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
        [PreserveSig] int ChangeActiveDevices(ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
        [PreserveSig] int EnumAttachableDevices([MarshalAs(UnmanagedType.BStr)] string bstrDeviceName, uint dwDeviceIndex, out uint uidMonitor, ref uint dwDeviceType, out uint dwStatus);
        [PreserveSig] int MccsOpen(uint uidMonitor, out uint hMccs, out uint dwError);
        [PreserveSig] int MccsClose(uint hMccs);
        [PreserveSig] int MccsGetMax(uint hMccs, uint dwControlCode, uint dwSize, out uint dwValue, out uint dwError);
        [PreserveSig] int MccsGetMin(uint hMccs, uint dwControlCode, uint dwSize, out uint dwValue, out uint dwError);
        [PreserveSig] int MccsGetCurrent(uint hMccs, uint dwControlCode, uint dwSize, out uint dwValue, out uint dwError);
        [PreserveSig] int MccsSetCurrent(uint hMccs, uint dwControlCode, uint dwSize, uint dwValue, out uint dwError);
        [PreserveSig] int PowerApiOpen(out uint hPower, out uint dwError);
        [PreserveSig] int PowerApiClose(uint hPower, out uint dwError);
        [PreserveSig] int GetPowerConsCaps(uint hPower, out uint dwCaps, out uint dwError);
        [PreserveSig] int GetPowerPolicy(uint hPower, uint dwPolicyID, ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
        [PreserveSig] int SetPowerPolicy(uint hPower, uint dwPolicyID, ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
        /// <summary>
        /// dwSize is the ramp length in bytes, not entries; the array is passed as a plain pointer.
        /// </summary>
        [PreserveSig] int GetGammaRamp(uint uidMonitor, uint dwSize, [Out, MarshalAs(UnmanagedType.LPArray)] ushort[] pRamp, out uint dwError);
        [PreserveSig] int SetGammaRamp(uint uidMonitor, uint dwSize, [In, MarshalAs(UnmanagedType.LPArray)] ushort[] pRamp, out uint dwError);
        [PreserveSig] int GetDeviceData(ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
        [PreserveSig] int SetDeviceData(ref Guid guid, uint dwSize, IntPtr pData, out uint dwError);
    }

    /// <summary>
    /// CUI SDK の定義 (cuisdk common)
    /// </summary>
    internal static class IGFX
    {
        /// <summary>
        /// Both dwError values and HRESULTs are compared against this zero.
        /// </summary>
        public const uint IGFX_SUCCESS = 0;
        /// <summary>
        /// Entries per colour channel; a full ramp is three of these blocks.
        /// </summary>
        public const int MAX_GAMMA_ELEMENTS = 256;
        /// <summary>
        /// Bounds the per-adapter enumeration loop and the fixed UID array in DEVICE_DISPLAYS.
        /// </summary>
        public const int MAX_MONITORS_PER_ADAPTER = 6;

        // EnumAttachableDevices の dwStatus
        public const uint IGFX_DISPLAY_DEVICE_NOTATTACHED = 0x001;
        /// <summary>
        /// Status bits are tested one by one, so a single status word can carry several of them.
        /// </summary>
        public const uint IGFX_DISPLAY_DEVICE_ACTIVE = 0x010;
        public const uint IGFX_DISPLAY_DEVICE_PRIMARY = 0x100;
        public const uint IGFX_DISPLAY_DEVICE_SECONDARY = 0x200;

        // AUX の dwOpType
        public const uint IGFX_AUX_WRITE = 8;
        public const uint IGFX_AUX_READ = 9;
        /// <summary>
        /// I2C write is 0, which the formula in CallWriteAUX yields for AUXOpType.I2C.
        /// </summary>
        public const uint IGFX_I2C_AUX_WRITE = 0;
        public const uint IGFX_I2C_AUX_READ = 1;
        /// <summary>
        /// Per-call AUX transfer limit and the inline Data length of IGFX_AUX_INFO.
        /// </summary>
        public const int IGFX_MAX_AUX_BUFSIZE = 16;

        // BUS (I2C/DDC)
        public const uint IGFX_BUS_GET = 1;
        public const uint IGFX_BUS_SET = 2;
        public const byte IGFX_BUS_DDC = 2;
        /// <summary>
        /// Per-call DDC transfer limit (128 bytes) and the inline Data length of IGFX_BUS_INFO.
        /// </summary>
        public const int IGFX_MAX_BUS_BUFSIZE = 0x80;

        // IGFX_DESKTOP_GAMMA_ARGS.dwFlags: 値は 1/100 単位
        public const uint IGFX_DOUBLE_PRESISION_GAMMA = 0x1000;

        /// <summary>
        /// Each GUID selects a CUI data block and must be paired with its matching structure type
        /// when passed to the data calls.
        /// </summary>
        public static readonly Guid IGFX_DEVICE_DISPLAYS_GUID_1_0 = new Guid("381ECED3-EFF1-4DF2-B560-6648E352B18E");
        public static readonly Guid IGFX_EDID_GUID_1_0 = new Guid("897843AE-998A-4EEC-A21E-EA642B4490EC");
        public static readonly Guid IGFX_SUPPORTED_CONFIGURATIONS = new Guid("6D4C394C-D7F8-4123-8483-6B723C537414");
        public static readonly Guid IGFX_DESKTOP_GAMMA = new Guid("0155F7AC-F8A1-4E64-B2E0-5B58F7821DC3");
        public static readonly Guid IGFX_GET_SET_CONFIGURATION_GUID = new Guid("BC51E8BC-3A25-402E-9D20-4C3FC4E68BF2");
        public static readonly Guid IGFX_GET_SET_BUS_INFO_GUID = new Guid("AD295110-93E4-4776-8710-93A72C92DA5A");
        public static readonly Guid IGFX_GET_SET_AUX_INFO_GUID = new Guid("BFB9816C-AEB0-434B-99F3-0F94E6BEBF0D");
    }

    /// <summary>
    /// Marshaled in declaration order with Unicode strings, so the 40-character name takes 80 bytes
    /// inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DEVICE_DISPLAYS
    {
        public uint nSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string strDeviceName;
        public uint dwFlags;
        public uint uidPrimaryMonitor;
        public uint nMonitors;
        /// <summary>
        /// Must be an array of exactly six entries when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = IGFX.MAX_MONITORS_PER_ADAPTER)]
        public uint[] puidMonitor;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_DISPLAY_RESOLUTION_EX
    {
        public uint dwHzRes;
        public uint dwVtRes;
        public uint dwRR;
        public uint dwBPP;
        public uint dwSupportedStandard;
        public uint dwPreferredStandard;
        public ushort InterlaceFlag;
    }

    /// <summary>
    /// The field order is left, right, top, bottom; callers set the fields by name, so the order
    /// matters only for the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_DISPLAY_POSITION
    {
        public int iLeft;
        public int iRight;
        public int iTop;
        public int iBottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_DISPLAY_CONFIG_DATA
    {
        public uint dwDisplayUID;
        public IGFX_DISPLAY_RESOLUTION_EX Resolution;
        public IGFX_DISPLAY_POSITION Position;
        public uint dwTvStandard;
        public int bIsHDTV;
        public uint dwOrientation;
        public uint dwScaling;
    }

    /// <summary>
    /// A zero secondary UID marks single-display mode in both directions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_SYSTEM_CONFIG_DATA
    {
        public uint dwOpMode;
        public IGFX_DISPLAY_CONFIG_DATA PriDispCfg;
        public IGFX_DISPLAY_CONFIG_DATA SecDispCfg;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_TEST_CONFIG
    {
        public uint dwNumTotalCfg;
        public uint dwReserved1;
        public uint dwReserved2;
        // IGFX_CONFIG_DATA ConfigList[140]: dwOperatingMode, dwPriDevUID, dwSecDevUID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 140 * 3)]
        public uint[] ConfigList;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_EDID_1_0
    {
        public uint dwDisplayDevice;
        public uint dwEDIDBlock;
        public uint dwEDIDVersion;
        /// <summary>
        /// Room for 256 bytes, though callers keep only the first 128 of each block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] EDID_Data;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_DESKTOP_GAMMA_ARGS
    {
        public uint dwDeviceUID;
        public uint dwFlags;
        // R/G/B gamma, R/G/B brightness, R/G/B contrast
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public int[] lGammaValues;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_BUS_INFO
    {
        public uint dwDeviceUID;
        public uint dwOpType;
        public uint dwSize;
        public uint dwAddress;
        public uint dwSubAddress;
        public uint dwFlags;
        public byte byBusType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = IGFX.IGFX_MAX_BUS_BUFSIZE)]
        public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct IGFX_AUX_INFO
    {
        public uint dwDeviceUID;
        public uint dwOpType;
        public uint dwSize;
        public uint dwAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = IGFX.IGFX_MAX_AUX_BUFSIZE)]
        public byte[] Data;
    }

    /// <summary>
    /// CUI の COM サーバー (ProgID "Igfxext.CUIExternal") を包むクラス
    /// COM サーバーが無い (Intel のドライバーが無い、COM の無い環境) ときは IsInitialized が false
    /// </summary>
    internal class IntelCUIWrapper : IDisposable
    {
        /// <summary>
        /// Type.GetTypeFromProgID returns null for an unregistered ProgID, which leaves cui null.
        /// </summary>
        private const string ProgID = "Igfxext.CUIExternal";

        private ICUIExternal8 cui;

        public IntelCUIWrapper()
        {
            try
            {
                Type t = Type.GetTypeFromProgID(ProgID);
                if (t != null)
                {
                    // The as cast yields null if the created object does not implement
                    // ICUIExternal8, and IsInitialized then reports false.
                    cui = Activator.CreateInstance(t) as ICUIExternal8;
                }
            }
            catch (Exception)
            {
                cui = null;
            }
        }

        /// <summary>
        /// Every other member except Dispose dereferences cui, so callers use them only while this
        /// is true.
        /// </summary>
        public bool IsInitialized
        {
            get { return cui != null; }
        }

        /// <summary>
        /// アダプター (\\.\DisplayN) につながる n 番目のデバイス
        /// </summary>
        public bool EnumAttachableDevices(string deviceName, uint index, out uint uid, out uint devType, out uint status)
        {
            // devType is passed by ref to the COM method, so it must be assigned first.
            devType = 0;
            return cui.EnumAttachableDevices(deviceName, index, out uid, ref devType, out status) == 0;
        }

        public bool ChangeActiveDevices(ref DEVICE_DISPLAYS data)
        {
            // Copied to a local because a static readonly field cannot be passed by ref outside a
            // static constructor.
            Guid guid = IGFX.IGFX_DEVICE_DISPLAYS_GUID_1_0;
            return CallData(ref guid, ref data, (ref Guid g, uint size, IntPtr p, out uint err) => cui.ChangeActiveDevices(ref g, size, p, out err));
        }

        public bool GetDeviceData<T>(Guid guid, ref T data) where T : struct
        {
            return CallData(ref guid, ref data, (ref Guid g, uint size, IntPtr p, out uint err) => cui.GetDeviceData(ref g, size, p, out err));
        }

        public bool SetDeviceData<T>(Guid guid, ref T data) where T : struct
        {
            return CallData(ref guid, ref data, (ref Guid g, uint size, IntPtr p, out uint err) => cui.SetDeviceData(ref g, size, p, out err));
        }

        /// <summary>
        /// ガンマランプ WORD[3][256] の取得と設定
        /// </summary>
        public bool GetGammaRamp(uint uid, ushort[] ramp)
        {
            uint err;
            // The size is given in bytes: a 768-entry ramp is 1536.
            return cui.GetGammaRamp(uid, (uint)(ramp.Length * sizeof(ushort)), ramp, out err) == 0 && err == IGFX.IGFX_SUCCESS;
        }

        public bool SetGammaRamp(uint uid, ushort[] ramp)
        {
            uint err;
            return cui.SetGammaRamp(uid, (uint)(ramp.Length * sizeof(ushort)), ramp, out err) == 0 && err == IGFX.IGFX_SUCCESS;
        }

        /// <summary>
        /// MCCS (DDC/CI) の VCP コードの値の取得と設定
        /// </summary>
        public bool MccsGetCurrent(uint uid, uint code, out uint value)
        {
            uint h, err;
            // The out value must be assigned before the early return.
            value = 0;
            if (cui.MccsOpen(uid, out h, out err) != 0 || err != IGFX.IGFX_SUCCESS)
                return false;
            // The finally block closes the handle whether the read succeeds, fails or throws.
            try
            {
                return cui.MccsGetCurrent(h, code, sizeof(uint), out value, out err) == 0 && err == IGFX.IGFX_SUCCESS;
            }
            finally
            {
                cui.MccsClose(h);
            }
        }

        public bool MccsSetCurrent(uint uid, uint code, uint value)
        {
            uint h, err;
            if (cui.MccsOpen(uid, out h, out err) != 0 || err != IGFX.IGFX_SUCCESS)
                return false;
            try
            {
                return cui.MccsSetCurrent(h, code, sizeof(uint), value, out err) == 0 && err == IGFX.IGFX_SUCCESS;
            }
            finally
            {
                cui.MccsClose(h);
            }
        }

        /// <summary>
        /// Matches the signature shared by GetDeviceData, SetDeviceData and ChangeActiveDevices, so
        /// one helper marshals for all three.
        /// </summary>
        private delegate int DataCall(ref Guid guid, uint size, IntPtr data, out uint error);

        private static bool CallData<T>(ref Guid guid, ref T data, DataCall call) where T : struct
        {
            // The unmanaged block is sized from the marshaled layout, which differs from the
            // managed size when inline arrays and strings are present.
            int size = Marshal.SizeOf(typeof(T));
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                uint err;
                // fDeleteOld is false because the memory is freshly allocated and holds no earlier
                // structure to free.
                Marshal.StructureToPtr(data, p, false);
                // On failure, data is left exactly as passed in.
                if (call(ref guid, (uint)size, p, out err) != 0 || err != IGFX.IGFX_SUCCESS)
                    return false;
                // On success the driver's output replaces data; this is how Get calls return
                // values and how fields such as dwSize come back.
                data = (T)Marshal.PtrToStructure(p, typeof(T));
                return true;
            }
            finally
            {
                // Freed on every path, including when marshaling throws.
                Marshal.FreeHGlobal(p);
            }
        }

        public void Dispose()
        {
            if (cui != null)
            {
                // Releases the COM reference; nulling cui makes a second Dispose do nothing.
                Marshal.ReleaseComObject(cui);
                cui = null;
            }
        }
    }
}

/*
 * Gathers what NVIDIA display code needs to call NvAPI: status and size constants, function IDs,
 * one Cdecl delegate per function, and the structures those functions fill. IDs, delegates and
 * structures belong together by name; for example, ID_NvAPI_GetViewEx goes with NvAPI_GetViewEx
 * and NV_DISPLAY_PATH_INFO. Each structure's version is computed by MakeVersion from its own
 * marshaled size, so adding or removing a field changes the version value sent to the driver.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.Display.Control.NVIDIA
{
    // NvAPI (nvapi.h) のうち DisplayDeviceNVIDIA が使う関数と構造体。
    // nvapi64.dll / nvapi.dll の nvapi_QueryInterface(id) で関数ポインタを得て呼び出す。
    // 構造体の version は sizeof | (ver << 16) (MAKE_NVAPI_VERSION)。

    internal static class NvAPIDefines
    {
        public const int NVAPI_OK = 0;
        /// <summary>
        /// Enumeration functions return this, not NVAPI_OK, once the index passes the last item, so
        /// it marks the end of a walk rather than a failure.
        /// </summary>
        public const int NVAPI_END_ENUMERATION = -7;
        /// <summary>
        /// Array length required by EnumPhysicalGPUs and GetPhysicalGPUsFromDisplay.
        /// </summary>
        public const int NVAPI_MAX_PHYSICAL_GPUS = 64;
        /// <summary>
        /// Inline path count of NV_DISPLAY_PATH_INFO; NVAPI_MAX_VIEW_TARGET plays the same role for
        /// NV_VIEW_TARGET_INFO.
        /// </summary>
        public const int NVAPI_ADVANCED_MAX_DISPLAY_PATH = 4;
        public const int NVAPI_MAX_VIEW_TARGET = 2;
        public const int NV_EDID_DATA_SIZE = 256;

        // NV_TARGET_VIEW_MODE
        public const int NV_VIEW_MODE_STANDARD = 0;
        public const int NV_VIEW_MODE_CLONE = 1;
        public const int NV_VIEW_MODE_DUALVIEW = 4;

        // NV_GPU_CONNECTOR_TYPE (出力マスクの種類から推定する場合)
        public const uint NVAPI_GPU_CONNECTOR_VGA_15_PIN = 0x00;
        public const uint NVAPI_GPU_CONNECTOR_TV_SVIDEO = 0x11;
        public const uint NVAPI_GPU_CONNECTOR_DVI_D = 0x31;
        public const uint NVAPI_GPU_CONNECTOR_UNKNOWN = 0xFFFFFFFF;

        // nvapi_QueryInterface の関数 ID
        public const uint ID_NvAPI_Initialize = 0x0150E828;
        public const uint ID_NvAPI_EnumPhysicalGPUs = 0xE5AC921F;
        public const uint ID_NvAPI_EnumNvidiaDisplayHandle = 0x9ABDD40D;
        public const uint ID_NvAPI_GetPhysicalGPUsFromDisplay = 0x34EF9506;
        public const uint ID_NvAPI_GPU_GetConnectedOutputs = 0x1730BFC9;
        public const uint ID_NvAPI_GPU_GetConnectorInfo = 0x4ECA2C10;
        public const uint ID_NvAPI_GPU_GetEDID = 0x37D32E69;
        public const uint ID_NvAPI_GetViewEx = 0xDBBC0AF4;
        public const uint ID_NvAPI_SetViewEx = 0x06B89E68;
        public const uint ID_NvAPI_SetView = 0x0957D7B6;

        public static uint MakeVersion(Type t, int ver)
        {
            // Example: NV_GPU_CONNECTOR_INFO marshals to 44 bytes, so version 1 gives 44 | 0x10000
            // = 0x1002C. NV_DISPLAY_PATH_INFO is 8 + 4 × 64 = 264 bytes, so version 4 gives
            // 0x40108.
            return (uint)Marshal.SizeOf(t) | ((uint)ver << 16);
        }
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate IntPtr nvapi_QueryInterface(uint id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_Initialize();

    /// <summary>
    /// The caller's array must have 64 slots; pGpuCount reports how many were filled.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_EnumPhysicalGPUs([Out, MarshalAs(UnmanagedType.LPArray, SizeConst = NvAPIDefines.NVAPI_MAX_PHYSICAL_GPUS)] IntPtr[] nvGPUHandle, out uint pGpuCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_EnumNvidiaDisplayHandle(uint thisEnum, out IntPtr pNvDispHandle);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_GetPhysicalGPUsFromDisplay(IntPtr hNvDisp, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = NvAPIDefines.NVAPI_MAX_PHYSICAL_GPUS)] IntPtr[] nvGPUHandle, out uint pGpuCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_GPU_GetConnectedOutputs(IntPtr hPhysicalGpu, out uint pOutputsMask);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_GPU_GetConnectorInfo(IntPtr hPhysicalGpu, uint outputId, ref NV_GPU_CONNECTOR_INFO pConnectorInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_GPU_GetEDID(IntPtr hPhysicalGpu, uint displayOutputId, ref NV_EDID_V3 pEDID);

    /// <summary>
    /// pPathInfo has room for at most NVAPI_ADVANCED_MAX_DISPLAY_PATH inline paths.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_GetViewEx(IntPtr hNvDisplay, ref NV_DISPLAY_PATH_INFO pPathInfo, ref uint pPathCount, out int pTargetViewMode);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_SetViewEx(IntPtr hNvDisplay, ref NV_DISPLAY_PATH_INFO pPathInfo, int displayView);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int NvAPI_SetView(IntPtr hNvDisplay, ref NV_VIEW_TARGET_INFO pTargetInfo, int targetView);

    /// <summary>NV_EDID_V3</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NV_EDID_V3
    {
        /// <summary>
        /// Filled from MakeVersion; the structure marshals to 4 + 256 + 12 = 272 bytes.
        /// </summary>
        public uint version;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NvAPIDefines.NV_EDID_DATA_SIZE)]
        public byte[] EDID_Data;
        public uint sizeofEDID;
        public uint edidId;
        public uint offset;
    }

    /// <summary>NV_GPU_CONNECTOR_INFO (version 1: 44 bytes)</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NV_GPU_CONNECTOR_INFO
    {
        public uint version;
        public uint reserved0;
        public uint reserved1;
        public uint connectorType;      // NV_GPU_CONNECTOR_TYPE
        public uint connectorIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] reserved;
    }

    /// <summary>NV_DISPLAY_PATH (NvAPI_GetViewEx / NvAPI_SetViewEx)</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NV_DISPLAY_PATH
    {
        /// <summary>
        /// Sixteen 4-byte fields make each path 64 bytes, which fixes the size of
        /// NV_DISPLAY_PATH_INFO.
        /// </summary>
        public uint deviceMask;
        public uint sourceId;
        public uint bPrimary;           // bit0: bPrimary
        public uint connector;          // NV_GPU_CONNECTOR_TYPE
        public uint width;
        public uint height;
        public uint depth;
        public uint colorFormat;        // NV_FORMAT
        public uint rotation;           // NV_ROTATE
        public uint scaling;            // NV_SCALING
        public uint refreshRate;
        public uint interlaced;         // bit0: interlaced
        public uint tvFormat;           // NV_DISPLAY_TV_FORMAT
        public uint posx;
        public uint posy;
        public uint flags;              // bit0: bGDIPrimary, bit1: bForceModeSet, bit2: bFocusDisplay, bit3-26: gpuId
    }

    /// <summary>NV_DISPLAY_PATH_INFO (version 4)</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NV_DISPLAY_PATH_INFO
    {
        public uint version;
        public uint count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NvAPIDefines.NVAPI_ADVANCED_MAX_DISPLAY_PATH)]
        public NV_DISPLAY_PATH[] path;
    }

    /// <summary>NV_VIEW_TARGET_INFO の target[]</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NV_VIEW_TARGET
    {
        /// <summary>
        /// Each target is 12 bytes, so NV_VIEW_TARGET_INFO with two targets marshals to 32 bytes.
        /// </summary>
        public uint deviceMask;
        public uint sourceId;
        public uint flags;              // bit0: bPrimary, bit1: bInterlaced, bit2: bGDIPrimary, bit3: bForceModeSet
    }

    /// <summary>NV_VIEW_TARGET_INFO (version 2)</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NV_VIEW_TARGET_INFO
    {
        public uint version;
        public uint count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NvAPIDefines.NVAPI_MAX_VIEW_TARGET)]
        public NV_VIEW_TARGET[] target;
    }
}

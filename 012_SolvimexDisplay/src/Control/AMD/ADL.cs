/*
 * Declares the ADL-side types that DisplayDeviceAMD uses: enums whose numbers match raw ADL
 * connector and display-type codes, constants, sequential-layout structs that are marshalled to
 * and from native memory, and delegate types for entry points resolved at run time. Because the
 * structs use LayoutKind.Sequential, field order and every SizeConst fix the native layout, so
 * reordering or resizing a field shifts all later fields. ADLDisplayMap embeds an ADLMode inline,
 * and ADLDisplayTarget refers back to a map through iDisplayMapIndex. ADLDisplayID's logical
 * adapter and logical display indices are the key that identifies a display everywhere.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.Display.Control.AMD
{
    /// <summary>
    /// <para>Connector type of a display (ADLDisplayInfo.iDisplayConnector, ADL_DISPLAY_CONTYPE_xxx).</para>
    /// </summary>
    internal enum ADLDisplayConnectionType
    {
        /// <summary>
        /// The raw iDisplayConnector int is compared with these numbers, so they must stay as
        /// written; the members skip 9, so a raw 9 matches no named member.
        /// </summary>
        Unknown = 0,
        VIDEO_CONNECTOR_TYPE_VGA = 1,
        DVID = 2,
        DVII = 3,
        Component_SD = 4,
        Component_HD = 5,
        YPrPb = 6,
        SCART = 7,
        Proprietary = 8,
        HDMI = 10,
        HDMI2 = 11,
        SVIDEO_CONNECTOR_TYPE_SVIDEO = 12,
        Composite = 13,
        Component = 14,
        DP = 15,
    }

    /// <summary>
    /// <para>Type of a display (ADLDisplayInfo.iDisplayType, ADL_DT_xxx).</para>
    /// </summary>
    internal enum ADLDisplayControllerType
    {
        /// <summary>
        /// These members carry the raw iDisplayType codes, 0 through 3, which the connector
        /// conversion receives next to the connector value.
        /// </summary>
        CONTROLLER_MONITOR = 0,
        CONTROLLER_TELEVISION = 1,
        CONTROLLER_INT = 2,
        CONTROLLER_EXT = 3,
    }
}

namespace Solvimex.Display.Control.AMD.ADL
{
    /// <summary>
    /// <para>Definitions of the ADL SDK (adl_defines.h) used by DisplayDeviceAMD.</para>
    /// </summary>
    internal static class ADLDefines
    {
        /// <summary>
        /// Every ADL call in DisplayDeviceAMD compares its return value with this, and any other
        /// value counts as failure.
        /// </summary>
        public const int ADL_OK = 0;
        /// <summary>
        /// Used as SizeConst for the fixed-length ANSI string fields, so each such field takes 256
        /// bytes inline, and changing this value moves every field after it.
        /// </summary>
        public const int ADL_MAX_PATH = 256;
        /// <summary>
        /// The EDID buffer holds 256 bytes, but CallGetEDID copies at most 128 of them per block.
        /// </summary>
        public const int ADL_MAX_EDIDDATA_SIZE = 256;

        // ADLDisplayInfo.iDisplayInfoValue
        public const int ADL_DISPLAY_DISPLAYINFO_DISPLAYCONNECTED = 0x00000001;
        /// <summary>
        /// Bits of iDisplayInfoValue; GetDisplays keeps only displays whose connected bit is set.
        /// </summary>
        public const int ADL_DISPLAY_DISPLAYINFO_DISPLAYMAPPED = 0x00000002;

        // ADL_Display_Color_Get/Set iColorType
        public const int ADL_DISPLAY_COLOR_BRIGHTNESS = 1 << 0;
        /// <summary>
        /// Each colour type is a single bit so that GetADLColor can test it against caps &amp;
        /// valids; for example, contrast (2) &amp; a mask of 3 is nonzero, so contrast is read.
        /// </summary>
        public const int ADL_DISPLAY_COLOR_CONTRAST = 1 << 1;
        public const int ADL_DISPLAY_COLOR_SATURATION = 1 << 2;
        public const int ADL_DISPLAY_COLOR_HUE = 1 << 3;

        // ADL_Display_MonitorPowerState
        public const int ADL_Display_MonitorPowerState_ON = 0;
        /// <summary>
        /// CallSetMonitorPowerState sends 0 for PowerState.ON and 3 for every other state.
        /// </summary>
        public const int ADL_Display_MonitorPowerState_OFF = 3;

        // ADLRegamma.Feature: use the gamma ramp, not the coefficients
        public const int ADL_USE_GAMMA_RAMP = 1 << 4;
        /// <summary>
        /// Entries per channel: the ramp array holds 3 × 256 = 768 ushorts, with channel ch at
        /// indices ch*256 to ch*256+255.
        /// </summary>
        public const int ADL_GAMMA_RAMP_SIZE = 256;

        // ADL_Display_DisplayMapConfig_Get iOptions
        public const int ADL_DISPLAY_DISPLAYMAP_OPTION_GPUINFO = 1;
    }

    /// <summary>
    /// Marshal.SizeOf of this struct, which includes six inline 256-byte strings, is the stride
    /// GetAdapters uses to size and walk its buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct AdapterInfo
    {
        public int iSize;
        public int iAdapterIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strUDID;
        public int iBusNumber;
        public int iDeviceNumber;
        public int iFunctionNumber;
        public int iVendorID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strAdapterName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strDisplayName;
        public int iPresent;
        public int iExist;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strDriverPath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strDriverPathExt;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strPNPString;
        public int iOSDisplayIndex;
    }

    /// <summary>
    /// The pair of logical adapter index and logical display index is the key that DisplayDeviceAMD
    /// uses to find, deduplicate and address displays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLDisplayID
    {
        public int iDisplayLogicalIndex;
        public int iDisplayPhysicalIndex;
        public int iDisplayLogicalAdapterIndex;
        public int iDisplayPhysicalAdapterIndex;
    }

    /// <summary>
    /// Only displayID, iDisplayType, iDisplayConnector, strDisplayName and iDisplayInfoValue are
    /// read by the shown code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ADLDisplayInfo
    {
        public ADLDisplayID displayID;
        public int iDisplayControllerIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ADLDefines.ADL_MAX_PATH)]
        public string strDisplayManufacturerName;
        public int iDisplayType;
        public int iDisplayOutputType;
        public int iDisplayConnector;
        public int iDisplayInfoMask;
        public int iDisplayInfoValue;
    }

    /// <summary>
    /// Embedded by value in ADLDisplayMap; positions are in pixels, and fRefreshRate is a float
    /// rather than a ratio.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLMode
    {
        public int iAdapterIndex;
        public ADLDisplayID displayID;
        public int iXPos;
        public int iYPos;
        public int iXRes;
        public int iYRes;
        public int iColourDepth;
        public float fRefreshRate;
        public int iOrientation;
        public int iModeFlag;
        public int iModeMask;
        public int iModeValue;
    }

    /// <summary>
    /// One map per source: iNumDisplayTarget targets starting at iFirstDisplayTargetArrayIndex in
    /// the target array belong to it, and each of those targets names it through iDisplayMapIndex.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLDisplayMap
    {
        public int iDisplayMapIndex;
        public ADLMode displayMode;
        public int iNumDisplayTarget;
        public int iFirstDisplayTargetArrayIndex;
        public int iDisplayMapMask;
        public int iDisplayMapValue;
    }

    /// <summary>
    /// CallGetCurrentDisplay pairs a target with every map whose iDisplayMapIndex equals this one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLDisplayTarget
    {
        public ADLDisplayID displayID;
        public int iDisplayMapIndex;
        public int iDisplayTargetMask;
        public int iDisplayTargetValue;
    }

    /// <summary>
    /// The caller fills iSize and iBlockIndex, and CallGetEDID allocates both arrays at their
    /// SizeConst lengths before each call passes the struct by ref.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLDisplayEDIDData
    {
        public int iSize;
        public int iFlag;
        public int iEDIDSize;
        public int iBlockIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ADLDefines.ADL_MAX_EDIDDATA_SIZE)]
        public byte[] cEDIDData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] iReserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLRegamma
    {
        /// <summary>
        /// SetRegamma sets only ADL_USE_GAMMA_RAMP here, selecting the gamma array; it still
        /// allocates coefficients at 12 entries so the array matches its SizeConst.
        /// </summary>
        public int Feature;
        // ADL_Display_GammaRamp: WORD[3][256] as the Windows gamma ramp
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ADLDefines.ADL_GAMMA_RAMP_SIZE * 3)]
        public ushort[] gamma;
        // ADL_Display_RegammaCoeff: CoefficientA0..A3[3]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public int[] coefficients;
    }

    // ADL entry points (atiadlxx.dll / atiadlxy.dll), resolved with GetProcAddress.
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate IntPtr ADL_Main_Memory_Alloc(int iSize);
    /// <summary>
    /// The entry points use Cdecl while the allocator callback uses StdCall; DisplayDeviceAMD
    /// passes 1 as iEnumConnectedAdapters.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Main_Control_Create(ADL_Main_Memory_Alloc callback, int iEnumConnectedAdapters);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Main_Control_Destroy();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Adapter_NumberOfAdapters_Get(ref int lpNumAdapters);
    /// <summary>
    /// The caller allocates lpInfo and passes its size in bytes as iInputSize.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Adapter_AdapterInfo_Get(IntPtr lpInfo, int iInputSize);
    /// <summary>
    /// lppSources is allocated through the callback, so the caller frees it with
    /// Marshal.FreeHGlobal.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Adapter_NumberOfActivatableSources_Get(int iAdapterIndex, ref int lpNumSources, out IntPtr lppSources);
    /// <summary>
    /// DisplayDeviceAMD passes 0 as iForceDetect, and frees lppInfo with Marshal.FreeHGlobal.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_DisplayInfo_Get(int iAdapterIndex, ref int lpNumDisplays, out IntPtr lppInfo, int iForceDetect);
    /// <summary>
    /// Returns two callback-allocated arrays, maps and targets, both of which the caller frees.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_DisplayMapConfig_Get(int iAdapterIndex, ref int lpNumDisplayMap, out IntPtr lppDisplayMap, ref int lpNumDisplayTarget, out IntPtr lppDisplayTarget, int iOptions);
    /// <summary>
    /// Both arrays are marshalled as inputs; their counts are passed separately and must match
    /// their lengths.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_DisplayMapConfig_Set(int iAdapterIndex, int iNumDisplayMap, [In] ADLDisplayMap[] lpDisplayMap, int iNumDisplayTarget, [In] ADLDisplayTarget[] lpDisplayTarget);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_Modes_Get(int iAdapterIndex, int iDisplayIndex, ref int lpNumModes, out IntPtr lppModes);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_EdidData_Get(int iAdapterIndex, int iDisplayIndex, ref ADLDisplayEDIDData lpEDIDData);
    /// <summary>
    /// Fills current, default, minimum, maximum and step for one colour type.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_Color_Get(int iAdapterIndex, int iDisplayIndex, int iColorType, ref int lpCurrent, ref int lpDefault, ref int lpMin, ref int lpMax, ref int lpStep);
    /// <summary>
    /// GetADLColor is given lpCaps &amp; lpValids, and a colour type is read only when its bit is
    /// in that mask.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_ColorCaps_Get(int iAdapterIndex, int iDisplayIndex, ref int lpCaps, ref int lpValids);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_Regamma_Set(int iAdapterIndex, int iDisplayIndex, ref ADLRegamma lpRegamma);
    /// <summary>
    /// nState takes ADL_Display_MonitorPowerState_ON or ADL_Display_MonitorPowerState_OFF.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ADL_Display_MonitorPowerState_Set(int iAdapterIndex, int iDisplayIndex, int nState);
}

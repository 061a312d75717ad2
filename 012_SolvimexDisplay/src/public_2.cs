/*
 * Enumerations for topology, GPU and driver kinds, power-control features, save options and
 * transaction mode. Most are [Flags], so their values combine bitwise.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvimex.Display
{
    public enum Topology
    {
        Unknown = 0,
        Single = 1,
        Single_External = 2,
        Clone = 3,
        Extend = 4,
        Swap12 = 5,
        /// <summary>
        /// The Intel backend keeps Twin, Zoom, Clone and Extend as given and derives Clone or
        /// Extend for any other multi-path topology.
        /// </summary>
        Twin = 6,
        Zoom = 7,
        Configuration = 8,
        AddFavorite = 9,
        ExtendedClone = 10,
        StretchedClone = 11,
        /// <summary>
        /// Internal and External are aliases of Single and Single_External.
        /// </summary>
        Internal = Single,
        External = Single_External,
    }

    [FlagsAttribute]
    [ComVisible(true)]
    [GuidAttribute("2A452A41-6781-45a4-B71C-0CEF7BF5900E")]
    public enum GPUType
    {
        /// <summary>
        /// Each GPU kind is its own bit, so one combined value can name several.
        /// </summary>
        Unknown     = 0x00,
        Generic     = 0x01,
        Intel       = 0x02,
        nVIDIA      = 0x04,
        AMD         = 0x08,
        nVIDIALegacy= 0x10,
        Legacy      = 0x20,
    }

    [FlagsAttribute]
    internal enum DriverType
    {
        Unknown				= 0x00,
		XPDM				= 0x01,
		WDDM_1_0			= 0x02,
		WDDM_1_1_PRERELEASE = 0x04,
        WDDM_1_1            = 0x08,
    };

    [FlagsAttribute]
    public enum PowerControlFunction
    {
        None         = 0x00,
        MonitorPower = 0x01,
        FBC          = 0x02,
    }

    [FlagsAttribute]
    public enum OperationModeFlag
    {
        Size     = 0x01,
        Position = 0x02,
        Rotate   = 0x04,
        Color    = 0x03,
        /// <summary>
        /// All sets every bit of the low byte.
        /// </summary>
        All      = 0xff
    }

    [FlagsAttribute]
    [ComVisible(true)]
    [GuidAttribute("18DE4700-0CF7-4813-B9B5-1E88DA754739")]
    public enum DisplaySaveFlag
    {
        None            = 0x00,
        SaveResolution  = 0x01,
        IdentifyMonitor = 0x02,
        AddToFavorite   = 0x04,
    }

    [FlagsAttribute]
    public enum OSType
    {
        Unknown = 0x00,
        XP      = 0x01,
        Vista   = 0x02,
        Win7    = 0x04,
    }

    [ComVisible(true)]
    [GuidAttribute("AE9CF7F8-829D-4a47-A074-E15F555EA230")]
    public enum TransactionMode
    {
        /// <summary>
        /// Start and Stop are the two values passed to the SetTransaction methods.
        /// </summary>
        Start = 0,
        Stop  = 1,
    }
}

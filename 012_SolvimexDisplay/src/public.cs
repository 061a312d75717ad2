/*
 * Shared enumerations for the display model and its error reporting. Several enums contain aliases
 * with equal values, such as PowerState.ON and D0, which compare equal and cannot be told apart at
 * run time. Some orders are used arithmetically: Rotate0 through Rotate270 are consecutive, and
 * the Intel backend adds an orientation to Rotate0. The AUXOpType values after Native are also
 * consecutive, which the AUX write code turns into operation codes.
 */
using System;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Display.Color;

namespace Solvimex.Display
{
    public enum ScanlineOrdering
    {
        Unknown = 0,
        Progressive = 1,
        Interlaced = 2,
        /// <summary>
        /// Interlaced and Interlaced_UpperFieldFirst are both 2 and are indistinguishable at run
        /// time.
        /// </summary>
        Interlaced_UpperFieldFirst = 2,
        Interlaced_LowerFieldFirst = 3,
    }

    public enum ScalingType
    {
        Unknown                 = 0,
        /// <summary>
        /// Preferred sits at 128, outside the 0-5 run of the other members.
        /// </summary>
        Preferred               = 128,
        Identity                = 1,
        Centered                = 2,
        Stretched               = 3,
        AspectRatioCenterdMax   = 4,
        Custom                  = 5,
    }

    public enum Rotation
    {
        /// <summary>
        /// Idintify (0) lies below Rotate0 (1); the Intel conversion sends both to orientation 0.
        /// </summary>
        Idintify  = 0,
        Rotate0   = 1,
        Rotate90  = 2,
        Rotate180 = 3,
        Rotate270 = 4,
    }

    [FlagsAttribute]
    public enum PowerState
    {
        /// <summary>
        /// Under [Flags], ON and D0 are both 0 and OFF equals D3 at 4, so a value of 4 reads the
        /// same whether it means off or D3.
        /// </summary>
        ON = 0,
        OFF = 4,
        D0 = 0,
        D1 = 1,
        D2 = 2,
        D3 = 4,
    }

    public enum AUXOpType
    {
        /// <summary>
        /// I2C through I2C_MOT_Status_Req run 1-4 in order, which the Intel AUX write formula
        /// depends on.
        /// </summary>
        Native = 0,
        I2C = 1,
        I2C_Status_Req = 2,
        I2C_MOT = 3,
        I2C_MOT_Status_Req = 4,
    }

    public enum I2CAddress
    {
        DDC = 0xa0,
        SegmentPointer = 0x60,
    }


    public enum DisplayErrorCode
    {
        Success       = 0,
        Fail          = 1,
        NotSupport    = 2,
        RequireNext   = 3,
    }

    public enum OutputTechnology
    {
        Unknown                 = -1,
        HD15                    =  0,
        /// <summary>
        /// INTERNAL is int.MinValue, only the top bit set, well away from the small connector
        /// values.
        /// </summary>
        INTERNAL                = -2147483648,
        SVIDEO                  =  1,
        COMPOSITE_VIDEO         =  2,
        COMPONENT_VIDEO         =  3,
        DVI                     =  4,
        HDMI                    =  5,
        LVDS                    =  6,
        D_JPN                   =  8,
        SDI                     =  9,
        DISPLAYPORT_EXTERNAL    = 10,
        DISPLAYPORT_EMBEDDED    = 11,
        UDI_EXTERNAL            = 12,
        UDI_EMBEDDED            = 13,
        SDTVDONGLE              = 14,
    }

    [FlagsAttribute]
    public enum DisplayProcFlag
    {
        /// <summary>
        /// The low bits record what was read and the 0x10 bits what was set; backends OR these into
        /// the caller's flag.
        /// </summary>
        None          = 0x0000,
        GetDevice     = 0x0001,
        GetResolution = 0x0002,
        SetDevice     = 0x0010,
        SetResolution = 0x0020,
        ConfirmChangesDone = 0x0100,
    }
    public enum ColorFormat
    {
        Unknown = 0,
        /// <summary>
        /// The Intel backend maps _8bpp, _16bpp and _24bpp to their depths and sends every other
        /// value, including Unknown, as 32.
        /// </summary>
        _8bpp = 1,
        _16bpp = 2,
        _24bpp = 3,
        _32bpp = 4,
    }

    [FlagsAttribute]
    public enum TosDisplayHotkeyFlag
    {
        /// <summary>
        /// Hotkey_Enabled is 0, so it means only that Hotkey_Disabled is clear and cannot be
        /// detected with a bit test.
        /// </summary>
        Hotkey_Enabled = 0x0000,
        Hotkey_Disabled = 0x0001,

        MV_Enabled = 0x0002,
        CP_Enabled = 0x0004,
        DVI_Connected = 0x0008,
        HDMI_Connected = 0x0010,
        DP_Connected = 0x0020,
        HDMI2_Connected = 0x0040,
        DP2_Connected = 0x0080,

        SecondLCD_Support = 0x1000,
        SecondLCD_MM_Select = 0x2000,
    }

    // BIOS のホットキー設定 (GetDisplayHotkeyFlag の hotkeyflag)。ビット配置は TosDisplayHotkeyFlag と同じ。
    [FlagsAttribute]
    public enum HotkeyType
    {
        HDMIDVI = 0x0008,
        HDMI    = 0x0010,
        DP      = 0x0020,
        HDMI2K  = 0x0040,
        HDMIDP  = 0x0080,
    }

    // BIOS のポート搭載情報 (GetDisplayHotkeyFlag の capableflag)。
    [FlagsAttribute]
    public enum CapableFlag
    {
        DVI_DISPLAYPORT  = 0x0008,
        DVI              = 0x0010,
        DISPLAYPORT      = 0x0020,
        HDMI2K           = 0x0040,
        HDMI_DISPLAYPORT = 0x0080,
    }
}

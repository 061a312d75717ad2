/*
 * Four single-bit flags, one per connector hotkey, which combine with bitwise OR.
 */
using System;

namespace Solvimex.CommonUtil
{
    // BIOS のホットキー フラグ (BIOSHandler.GetDisplayHotkeyFlag) のビット。
    [FlagsAttribute]
    public enum PCDisplayHotKey
    {
        DVI_HOTKEY     = 0x0008,
        HDMI_HOTKEY    = 0x0010,
        DP_HOTKEY      = 0x0020,
        HDMI_TV_HOTKEY = 0x0040,
    }
}

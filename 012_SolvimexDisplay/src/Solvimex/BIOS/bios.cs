/*
 * Named constants for firmware and embedded-controller requests: AXType and BXType selectors, EC
 * addresses and configuration types, HCI result codes, and digital port and dock states. Only
 * plain values are defined here.
 */
using System;

namespace Solvimex.BIOS
{
    enum ECConfigType : uint
    {
        EC1_1 = 0x0000,
        EC1_2 = 0x0020,
        EC2_1 = 0x0030,
        EC2_2 = 0x0040,
    }

    enum HCIErrorCode : uint
    {
        Success = 0x0000,
        /// <summary>
        /// Every failure code has the 0x8000 bit set, so testing that bit separates errors from
        /// Success.
        /// </summary>
        NotSupport = 0x8000,
        InterfaceNotOpendYet = 0x8200,
        InputDataError = 0x8300,
        WriteProtectError = 0x8400,
        DeviceError = 0x8d00,
    }

    [FlagsAttribute]
    public enum DockerStatus : uint
    {
        //connect to docker
        DOCKNOW      = 0x01,
        DOCKPOWERON2 = 0x04,
        /// <summary>
        /// DOCKKING is 0x80 | 0x04 | 0x01, the combination of DOCKPOWERON1, DOCKPOWERON2 and
        /// DOCKNOW.
        /// </summary>
        DOCKKING     = 0x85,
        //bit7 
        DOCKPOWERON1 = 0x80,
    }

    enum DigitalDisplayPortType : uint
    {
        None        = 0,
        DisplayPort = 1,
        HDMI        = 2,
        DVI         = 3,
        DP_RGB      = 4,
    }

    enum DigitalDisplayPortStatus : uint
    {
        Disconnect = 0,
        Connect    = 1,
    }

    enum ECAddress : byte
    {
        ACStatus = 0x03,
        DOCKER   = 0x26,
    }

    enum BXType : uint
    {
        DisplayHotkeyFlag = 0xC000,
        GammaLut = 0xCB,
        DisplayPowerState = 0xBE,
        MemAccess = 0x70,
        ECAccess = 0x4D,
        LCDEDID = 0x75,
        MachineID = 0x96,
    }

    enum BaseAddress : uint
    {
        SystemBlockDate = 0x0FFFF5,

        BootBlockVersion = 0xFFFFC018,

        SystemBlockVersion = 0x0FE008,

        SCTEntry = 0x0FE706,

        /// <summary>
        /// MachineID1 and MachineID2 are two separate addresses, 4 bytes apart.
        /// </summary>
        MachineID1 = 0xFFFFFFFE,
        MachineID2 = 0xFFFFFFFA,

        ECType = 0xFFFFC020,
    }

    enum AXType : uint
    {
        CloseSCI = 0xF200,
        GetHCI = 0xFE00,
        GetSCI = 0xF300,
        OpenSCI = 0xF100,
        SetHCI = 0xFF00,
        SetSCI = 0xF400,
    }
}

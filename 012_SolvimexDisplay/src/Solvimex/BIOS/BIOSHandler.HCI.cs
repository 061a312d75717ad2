using System;
using System.Collections.Generic;

namespace Solvimex.BIOS
{
    /// <summary>
    /// The HCI calls of BIOSHandler. Each fills the registers (GHCI_INTERFACE), calls the driver through
    /// TVald and reads the answer; without the driver every call fails and the members answer "not supported".
    /// </summary>
    public partial class BIOSHandler
    {
        /// <summary>
        /// One HCI call: AX = function, BX = register, the rest as the caller set them.
        /// </summary>
        /// <returns>true: the driver answered and AX holds no error</returns>
        unsafe private bool callHCI(AXType ax, BXType bx, GHCI_INTERFACE* reg)
        {
            reg->AX = (uint)ax;
            reg->BX = (uint)bx;
            return CallBIOS(reg) && CheckAXStatus(reg->AX);
        }

        /// <summary>
        /// Reads one byte of physical memory: DX = address; out SI = byte.
        /// </summary>
        unsafe private bool readMemoryByte(uint address, out byte value)
        {
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.DX = address;
            value = 0;
            if (!callHCI(AXType.GetHCI, BXType.MemAccess, &reg))
            {
                return false;
            }
            value = (byte)reg.SI;
            return true;
        }

        /// <summary>
        /// Reads length bytes of memory as ASCII text.
        /// </summary>
        /// <returns>the text, or null when the memory cannot be read</returns>
        private string memoryValue2String(uint address, int length)
        {
            char[] text = new char[length];
            for (int i = 0; i < length; i++)
            {
                byte b;
                if (!readMemoryByte(address + (uint)i, out b))
                {
                    return null;
                }
                text[i] = (char)b;
            }
            return new string(text);
        }

        /// <summary>
        /// Reads a little-endian word of memory; 0 when the memory cannot be read.
        /// </summary>
        private ushort memoryValue2Word(uint address)
        {
            byte low, high;
            if (!readMemoryByte(address, out low) || !readMemoryByte(address + 1, out high))
            {
                return 0;
            }
            return (ushort)(low | (high << 8));
        }

        /// <summary>
        /// Base address of a BIOS table. "SCT": the word at SCTEntry is the table's offset in segment F000h
        /// (the callers add F0000h), checked against the signature there. Others ("$BID"): searched in the
        /// boot block, which holds its fixed fields at FFFFC018h (BootBlockVersion) and FFFFC020h (ECType).
        /// </summary>
        /// <returns>0: not found</returns>
        private uint getSignatureBaseAddress(string signature)
        {
            if (signature == "SCT")
            {
                uint offset = memoryValue2Word((uint)BaseAddress.SCTEntry);
                return (offset != 0 && memoryValue2String(0xF0000 + offset, signature.Length) == signature) ? offset : 0;
            }
            return searchString(signature, 0xFFFFC000, 0x4000);
        }

        /// <summary>
        /// Reads an EC configuration register: CX = config type, DX = register; out SI = value.
        /// </summary>
        /// <returns>the value, 0 when it cannot be read</returns>
        unsafe private byte ReadECConfig(ECConfigType type, byte offset)
        {
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.CX = (uint)type;
            reg.DX = offset;
            return callHCI(AXType.GetHCI, BXType.ECAccess, &reg) ? (byte)reg.SI : (byte)0;
        }

        /// <summary>
        /// Writes an EC configuration register: CX = config type, DX = register, SI = value.
        /// </summary>
        unsafe private bool WriteECConfig(ECConfigType type, byte offset, byte value)
        {
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.CX = (uint)type;
            reg.DX = offset;
            reg.SI = value;
            return callHCI(AXType.SetHCI, BXType.ECAccess, &reg);
        }

        /// <summary>
        /// Display function (BX = DisplayHotkeyFlag) with CX = function; out DX and SI.
        /// </summary>
        unsafe private bool callDisplayFunction(uint function, out uint dx, out uint si)
        {
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.CX = function;
            bool ret = callHCI(AXType.GetHCI, BXType.DisplayHotkeyFlag, &reg);
            dx = reg.DX;
            si = reg.SI;
            return ret;
        }

        /// <summary>
        /// Capable flag (out DX) and hotkey flag (out SI) of the display devices (CX = GetDisplayDeviceMode).
        /// The flags are left as they are when the call fails.
        /// </summary>
        public bool GetDisplayHotkeyFlag(ref uint capableflag, ref uint hotkeyflag)
        {
            uint dx, si;
            if (!callDisplayFunction(CXType.GetDisplayDeviceMode, out dx, out si))
            {
                return false;
            }
            capableflag = dx;
            hotkeyflag = si;
            return true;
        }

        /// <summary>
        /// One of the four digital port tables: four 16-bit words, 0 and 1 in DX, 2 and 3 in SI (low word first).
        /// </summary>
        private bool readDigitalDisplayPortArray(uint function, out uint[] array)
        {
            uint dx, si;
            array = null;
            if (!callDisplayFunction(function, out dx, out si))
            {
                return false;
            }
            array = new uint[] { dx & 0xFFFF, dx >> 16, si & 0xFFFF, si >> 16 };
            return true;
        }

        public bool IsSupportGetDigitalDisplayPortInfo()
        {
            if (IsOverrideDigitalDisplayPortInfo)
            {
                return OverridedIsSupportGetDigitalDisplayPortInfo;
            }
            uint[] typearray;
            return readDigitalDisplayPortArray(CXType.GetSystemDigitalDisplayPortInfo, out typearray);
        }

        /// <summary>
        /// Digital port groups of the system from the four BIOS tables (exclusion groups, port types,
        /// plug state, priority), which are also handed back.
        /// </summary>
        /// <returns>the groups, null when the BIOS does not give them</returns>
        public SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo> GetDigitalDisplayPortInfo(out uint[] exarray, out uint[] typearray, out uint[] plugarray, out uint[] priorarray)
        {
            exarray = typearray = plugarray = priorarray = null;
            if (IsOverrideDigitalDisplayPortInfo)
            {
                return OverridedDigitalDisplayPortInfo;
            }
            if (!readDigitalDisplayPortArray(CXType.GetDigitalDisplayPortExeclusionInfo, out exarray)
                || !readDigitalDisplayPortArray(CXType.GetSystemDigitalDisplayPortInfo, out typearray)
                || !readDigitalDisplayPortArray(CXType.GetDigitalDisplayPortPlugInfo, out plugarray)
                || !readDigitalDisplayPortArray(CXType.GetDigitalDisplayPortPriorityInfoAboutExclusionPort, out priorarray))
            {
                return null;
            }
            return getDigitalDisplayPortInfoFromArray(exarray, typearray, plugarray, priorarray);
        }

        /// <summary>
        /// Power state of a display (BX = DisplayPowerState): CX = CXType.DisplayPowerState of the output
        /// (Unknown: the GPU), DX = index; out SI: 0 = off.
        /// </summary>
        unsafe public bool GetDisplayPowerState(Solvimex.Display.OutputTechnology output, int index, ref bool ison)
        {
            CXType.DisplayPowerState type;
            switch (output)
            {
            case Solvimex.Display.OutputTechnology.Unknown: type = CXType.DisplayPowerState.GPU; break;
            case Solvimex.Display.OutputTechnology.INTERNAL:
            case Solvimex.Display.OutputTechnology.LVDS:
            case Solvimex.Display.OutputTechnology.DISPLAYPORT_EMBEDDED: type = CXType.DisplayPowerState.LCD; break;
            case Solvimex.Display.OutputTechnology.HD15: type = CXType.DisplayPowerState.RGB; break;
            case Solvimex.Display.OutputTechnology.HDMI: type = CXType.DisplayPowerState.HDMI; break;
            case Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL: type = CXType.DisplayPowerState.DP; break;
            default: return false;
            }
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.CX = (uint)type;
            reg.DX = (uint)index;
            if (!callHCI(AXType.GetHCI, BXType.DisplayPowerState, &reg))
            {
                return false;
            }
            ison = (reg.SI != 0);
            return true;
        }

        /// <summary>
        /// Gamma LUT call (BX = GammaLut): CX = data type | LUT number << 8 | entry index << 16; DX, SI, DI = data in,
        /// and out (left as they are when the call fails).
        /// </summary>
        unsafe private bool callGammaLut(AXType ax, CXType.GammaLutDataType type, int lut, int index, ref uint dx, ref uint si, ref uint di)
        {
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.CX = (uint)type | ((uint)lut << 8) | ((uint)index << 16);
            reg.DX = dx;
            reg.SI = si;
            reg.DI = di;
            if (!callHCI(ax, BXType.GammaLut, &reg))
            {
                return false;
            }
            dx = reg.DX;
            si = reg.SI;
            di = reg.DI;
            return true;
        }

        /// <summary>
        /// true when the BIOS has the gamma LUT function: a header read that is not refused as NotSupport.
        /// </summary>
        unsafe public bool IsSupportedGammaLutFunc()
        {
            GHCI_INTERFACE reg = new GHCI_INTERFACE();
            reg.AX = (uint)AXType.GetHCI;
            reg.BX = (uint)BXType.GammaLut;
            reg.CX = (uint)CXType.GammaLutDataType.Header;
            return CallBIOS(&reg) && (reg.AX & CXType.GetAXStatus) != (uint)HCIErrorCode.NotSupport;
        }

        /// <summary>Header of a LUT: DX = entry count, SI = bits per value, DI = checksum.</summary>
        public bool ReadGammaLutHeader(int lut, ref int count, ref int unitsize, ref uint checksum)
        {
            uint dx = 0, si = 0, di = 0;
            if (!callGammaLut(AXType.GetHCI, CXType.GammaLutDataType.Header, lut, 0, ref dx, ref si, ref di))
            {
                return false;
            }
            count = (int)dx;
            unitsize = (int)si;
            checksum = di;
            return true;
        }

        public bool WriteGammaLutHeader(int lut, int count, int unitsize, uint checksum)
        {
            uint dx = (uint)count, si = (uint)unitsize, di = checksum;
            return callGammaLut(AXType.SetHCI, CXType.GammaLutDataType.Header, lut, 0, ref dx, ref si, ref di);
        }

        /// <summary>Entry index of a LUT: DX = red, SI = green, DI = blue.</summary>
        public bool ReadGammaLutData(int lut, int index, ref uint r, ref uint g, ref uint b)
        {
            return callGammaLut(AXType.GetHCI, CXType.GammaLutDataType.Data, lut, index, ref r, ref g, ref b);
        }

        public bool WriteGammaLutData(int lut, int index, uint r, uint g, uint b)
        {
            return callGammaLut(AXType.SetHCI, CXType.GammaLutDataType.Data, lut, index, ref r, ref g, ref b);
        }

        /// <summary>Makes the BIOS store the LUT written by the header and data calls.</summary>
        public bool WriteGammaLutExecution(int lut)
        {
            uint dx = 0, si = 0, di = 0;
            return callGammaLut(AXType.SetHCI, CXType.GammaLutDataType.WriteExecution, lut, 0, ref dx, ref si, ref di);
        }
    }
}

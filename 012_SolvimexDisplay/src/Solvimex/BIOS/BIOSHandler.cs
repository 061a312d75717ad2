/*
 * Reads firmware, embedded-controller and display-port information for the machine. BIOSHandler
 * owns one TVald, created in its constructor, and CallBIOS and the HCI checks go through it.
 * Version strings come from fixed physical memory addresses via memoryValue2String and from
 * controller registers via ReadECConfig and WriteECConfig. Packed per-port nibble words are
 * decoded into port groups by getDigitalDisplayPortInfoFromArray, which needs no hardware and is
 * also exposed publicly. Dispose releases the TVald and nulls the field, so later calls that use
 * tvald throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;

namespace Solvimex.BIOS
{
    internal partial class TVald : IDisposable
    {
        unsafe private void* Handle;

        /// <summary>
        /// Success means bits 8 to 15 of ax are all zero, and the low byte is ignored: 0x00FF
        /// passes, while 0x0100 and 0x8000 fail.
        /// </summary>
        public bool CheckAXStatus(uint ax)
        {
            return ((ax & CXType.GetAXStatus) == 0);
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// takes the UnsafeCleanUp path.
        /// </summary>
        ~TVald()
        {
            Dispose(false);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool isDisposing)
        {
            // An explicit Dispose can still reach other managed objects through CleanUp. From the
            // finalizer those objects may already be collected, so only UnsafeCleanUp runs there.
            if (isDisposing)
            {
                CleanUp();
            }
            else
            {
                UnsafeCleanUp();
            }
        }

        /// Public implementation of Dispose pattern callable by consumers. 
        public void Dispose()
        {
            Dispose( true);
            // Stops the finalizer from running cleanup a second time.
            GC.SuppressFinalize(this);          
        }
    }
    /// <summary>
    ///X Type Field Value
    /// </summary>
    internal class CXType
    {
        /// <summary> AX Return Code</summary>
        public const uint GetAXStatus = 0x0000FF00; // Return Code (success / failure)

        /// <summary>function which get state of display device</summary>
        public static uint GetDisplayDeviceMode = 0x03;

        /// <summary>function which set pannel state of display device</summary>
        public static uint SetDisplayModeStatus = 0x00;

        /// <summary>function which get digital display port information on the system</summary>
        public static uint GetSystemDigitalDisplayPortInfo = 0x07;

        /// <summary>function which get digital display port connection information on the system</summary>
        public static uint GetDigitalDisplayPortPlugInfo = 0x08;

        /// <summary>function which get digital display port group information on the system</summary>
        public static uint GetDigitalDisplayPortExeclusionInfo = 0x09;

        /// <summary>function which get digital display port priority information on the system</summary>
        public static uint GetDigitalDisplayPortPriorityInfoAboutExclusionPort = 0x0A;

        /// <summary>
        /// Display Power State Status
        /// </summary>
        public enum DisplayPowerState
        {
            /// <summary>GPU Display</summary>
            GPU = 0,
            /// <summary>LCD Display</summary>
            LCD = 1,
            /// <summary>RGB Display</summary>
            RGB = 2,
            /// <summary>HDMI Display</summary>
            HDMI = 3,
            /// <summary>DP Display(includes iDP with converter)</summary>
            DP = 4,
        };

        /// <summary>
        /// Command structure for enabling brightness control
        /// </summary>
        public enum GammaLutDataType
        {
            /// <summary>Data Header</summary>
            Header = 0,
            /// <summary>Data</summary>
            Data = 1,
            /// <summary>Write Execution</summary>
            WriteExecution = 2,
        };

    };

    public partial class BIOSHandler : IDisposable
    {
        /// <summary> Reg Machine Key </summary>
        private const string Reg_ACPI_Inhouse = @"SYSTEM\CurrentControlSet\Enum\ACPI\TOS6208";

        /// <summary>
        /// Created in the constructor and set to null on disposal; every method that dereferences
        /// it needs it still alive.
        /// </summary>
        private TVald tvald;

        /// <summary>
        /// search the string at memory
        /// </summary>
        /// <param name="signature"> string </param>
        /// <param name="baseAddress"> memory address </param>
        /// <param name="searchLength"> memory range </param>
        /// <returns>
        /// 0   : not found
        /// <>0 : string address
        /// </returns>
        private uint searchString(string signature, uint baseAddress, uint searchLength)
        {
            uint index, signatureLength;
            string firstSign, subSign;

            // An empty signature finds nothing. A signature longer than the window is also
            // rejected, which keeps the loop bound searchLength - signature.Length from going
            // negative.
            if (signature.Length <= 0) return (0);
            if (signature.Length > searchLength) return (0);

            firstSign = signature.Substring(0, 1);
            subSign = signature.Substring(1, signature.Length - 1);

            signatureLength = (uint)signature.Length;

            for (index = (0); index <= searchLength - signature.Length; index++)
            {
                if (memoryValue2String(index + baseAddress, 1) == firstSign)
                {
                    if (memoryValue2String(index + baseAddress + 1, signature.Length - 1) == subSign)
                    {
                        return (index + baseAddress);
                    }
                }
            }
            return (0);
        }

        /** get port connector type information from CX call response value. */
        private static Solvimex.Display.OutputTechnology getOutputTechFromDigitalDisplayPortType(uint val)
        {
            foreach (DigitalDisplayPortType t in Enum.GetValues(typeof(DigitalDisplayPortType)))
            {
                if (val == (uint)t)
                {
                    switch(t)
                    {
                    case DigitalDisplayPortType.DisplayPort: return Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL;
                    case DigitalDisplayPortType.HDMI: return Solvimex.Display.OutputTechnology.HDMI;
                    case DigitalDisplayPortType.DVI: return Solvimex.Display.OutputTechnology.DVI;
                    case DigitalDisplayPortType.DP_RGB: return Solvimex.Display.OutputTechnology.HD15;
                    }
                }
            }
            return Solvimex.Display.OutputTechnology.Unknown;
        }

        /// <summary>
        /// Call BIOS
        /// </summary>
        /// <param name="reg">Address of structure to describe registers</param>
        /// <returns>
        /// true  : success
        /// false : fail
        /// </returns>
        unsafe private bool CallBIOS(GHCI_INTERFACE* reg)
        {
            return tvald.CallBIOS(reg);
        }

        /// <summary>
        /// check return value of AX
        /// </summary>
        /// <param name="ax">return value</param>
        /// <returns>
        /// true  : no error
        /// false : error
        /// </returns>
        private bool CheckAXStatus(uint ax)
        {
            return ((ax & CXType.GetAXStatus) == 0);
        }

        private bool IsSupportHCI()
        {
            return (tvald.IsSupportHCI());
        }

        /// <summary>
        /// Each array holds four words whose low 16 bits pack four ports as 4-bit fields, sixteen
        /// ports in all. A port's field in exarray gives its group number, and the same position in
        /// the other arrays gives its type, plug state and priority. The result maps groups 1 to 7
        /// to their ports keyed by priority, so a field holding 0 or 8 to 15 puts a port in no
        /// group. A null or wrongly sized exarray, typearray or plugarray returns null.
        /// </summary>
        internal static SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo> getDigitalDisplayPortInfoFromArray(uint[] exarray, uint[] typearray, uint[] plugarray, uint[] priorarray)
        {
            // 4 bits per port, a field mask of 0xF, and 16 / 4 = 4 words per array.
            const uint div = 4;
            const uint mask = (1 << (int)div) - 1;
            const uint splitdivnum = 16 / div;

            if (exarray == null || typearray == null || plugarray == null) { return null; }
            if (exarray.Length != splitdivnum || typearray.Length != splitdivnum || plugarray.Length != splitdivnum) { return null; }

            SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo> info = new SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo>();
            for (int i = 0x1; i < 8; ++i)
            {
                Solvimex.Display.DigitalDisplayGroupInfo groupinfo = new Solvimex.Display.DigitalDisplayGroupInfo();
                // Repeats the group number in all four fields, so i = 3 gives 0x3333 and the XOR
                // below leaves a zero field exactly where exarray holds 3.
                uint sign = (uint)(((((i << 4 | i) << 4 | i) << 4 | i)));
                for (int j = 0; j < splitdivnum; ++j)
                {
                    // For exarray[0] = 0x0021 and i = 1 this is 0x1130, whose field at bit 0 is
                    // zero, so that port joins group 1. With i = 2 it is 0x2203, and the port at
                    // bit 4 joins group 2.
                    uint exinfo = exarray[j] ^ sign;
                    for (int k = 0; k < 16; k += (int)div)
                    {
                        uint exdigmask = (uint)(mask << k);
                        if (((exdigmask) & exinfo) == 0)
                        {
                            uint type = (typearray[j] & exdigmask) >> k;
                            uint prior = (priorarray[j] & exdigmask) >> k;
                            // Only a plug field of exactly 1 counts as connected; 0 or any other
                            // value reads as unplugged.
                            bool isconnected = (plugarray[j] & exdigmask) >> k == 1;
                            // Priority is the key, so two ports in one group with the same
                            // priority make SortedDictionary.Add throw ArgumentException.
                            groupinfo.Connectors.Add((int)prior, new Solvimex.Display.DigitalDisplayPortInfo(getOutputTechFromDigitalDisplayPortType(type), isconnected));
                        }
                    }
                }
                // Groups with no ports are left out, so the result's keys are only the group
                // numbers actually present.
                if (groupinfo.Connectors.Count > 0) 
                {
                    info.Add(i, groupinfo);
                }
            }
            return info; 
        }
        /// <summary>
        /// BIOSHandler Constructor
        /// </summary>
        public BIOSHandler()
        {
            tvald = new TVald();
        }

        /// <summary>
        /// Disposes the TVald once and clears the field, so a repeated call finds null and does
        /// nothing.
        /// </summary>
        private void CleanUp()
        {
            TVald tempTVald = tvald;
            if (tempTVald != null)
            {
                tempTVald.Dispose();
                tvald = null;
            }
        }


        /// <summary>
        /// machine check
        /// </summary>
        /// <returns> machine name</returns>
        public string GetMachineTypeName()
        {
            int ret = 0;

            if (tvald.IsSupportHCI())
            {
                ret = 7;
            }

            if (searchString("SOLVIMEX", 0x0FE000, 0x1000) != 0) ret++;
            if (getSignatureBaseAddress("$BID") != 0) ret++;

            switch (ret)
            {
                case 0:
                    return ("Non-Solvimex Bios");
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    return ("SOLVIMEX Bios(Not support HCI)");
                case 7:
                    return ("Non-Solvimex Bios(Support HCI)");
                case 8:
                    return ("Solvimex Bios(without HCI 0069H function)");
                case 9:
                    return ("Solvimex Bios(with HCI 0069H function)");
                default:
                    return ("Other undefined Machine");
            }
        }

        /// <summary>
        /// get BIOS Version
        /// </summary>
        /// <returns> return String BIOS version </returns>
        public string GetBoolBlockVersion()
        {
            uint boolBlockBaseAddress = getSignatureBaseAddress("$BID");
            if (boolBlockBaseAddress > 0)
            {
                return (memoryValue2String(boolBlockBaseAddress + 0x00C, 0x008));
            }
            else
            {
                return (memoryValue2String(0xFFFFC018, 0x6));
            }
        }

        /// <summary>
        /// Reads 7 characters at a fixed address, just as GetSystemBIOSDate reads 8 at another.
        /// </summary>
        public string GetSystemBIOSVersion()
        {
            return (memoryValue2String(0x0FE008, 7));
        }

        public string GetSystemBIOSDate()
        {
            return (memoryValue2String(0x0FFFF5, 8));
        }

        public string GetECType()
        {
            return (memoryValue2String(0xFFFFC020, 4));
        }

        public byte GetECRegister00()
        {
            return (ReadECConfig(ECConfigType.EC1_1, 0x00));
        }

        /// <summary>
        /// Searches 0x2000 bytes from 0x0C0000 for the signature and reads 6 characters 0x13 bytes
        /// past it; returns null when the signature is absent.
        /// </summary>
        public string GetVBIOSVersion()
        {
            uint pciExpansionBaseAddress = searchString("SOLVIMEX", 0x0C0000, 0x002000);
            if (pciExpansionBaseAddress > 0)
            {
                return (memoryValue2String(pciExpansionBaseAddress + 0x00013, 0x006));
            }

            return (null);
        }

        /// <summary>
        /// When the low nibble of controller register 0 is 1, the version comes from registers 0xC1
        /// and 0xC0, so 0x01 and 0x2A give "v1.2A". Otherwise it comes from a word in the SCT
        /// block, or is null when neither source exists.
        /// </summary>
        public string GetECVersion()
        {
            if ((ReadECConfig(ECConfigType.EC1_1, 0x00) & 0x0F) == 0x01)
            {
                return (string.Format(@"v{0:X}.{1:X2}", ReadECConfig(ECConfigType.EC1_1, 0xC1), ReadECConfig(ECConfigType.EC1_1, 0xC0))); // Type is KBCEC and Data Registoer
            }

            uint sctBaseAddress = getSignatureBaseAddress("SCT");
            if (sctBaseAddress > 0)
            {
                // The low byte is the major part and the high byte the minor, so 0x0502 formats as
                // "v2.05".
                ushort version = memoryValue2Word(sctBaseAddress + 0x000F0020); 
                return (String.Format(@"v{0:X}.{1:X2}", version & 0x00FF, version >> 8));
            }

            return (null);
        }

        /// <summary>
        /// Only the register path is used here; when the low nibble is not 1, the result is null.
        /// </summary>
        public string GetKBCVersion()
        {
            if ((ReadECConfig(ECConfigType.EC1_1, 0x00) & 0x0F) == 0x01)
            {
                return (string.Format(@"v{0:X}.{1:X2}", ReadECConfig(ECConfigType.EC1_1, 0xCE), ReadECConfig(ECConfigType.EC1_1, 0xCD)));
            }

            return (null);
        }

        /// <summary>
        /// Same two sources as GetECVersion, using registers 0xC5 and 0xC4 and the SCT word at
        /// offset 0xF001E.
        /// </summary>
        public string GetPSCVersion()
        {
            if ((ReadECConfig(ECConfigType.EC1_1, 0x00) & 0x0F) == 0x01)
            {
                return (string.Format(@"v{0:X}.{1:X2}", ReadECConfig(ECConfigType.EC1_1, 0xC5), ReadECConfig(ECConfigType.EC1_1, 0xC4))); // Type is KBCEC and Data Registoer
            }

            uint sctBaseAddress = getSignatureBaseAddress("SCT");
            if (sctBaseAddress > 0)
            {
                ushort version = memoryValue2Word(sctBaseAddress + 0x000F001E);
                return (String.Format(@"v{0:X}.{1:X2}", version & 0x00FF, version >> 8));
            }

            return (null);

        }

        /// <summary>
        /// Get PSC version with I2C access logic
        /// </summary>
        /// <returns>version string</returns>
        public string GetPSCVersionByI2C()
        {
            byte status, VerMajor, VerMinior;
            int i, j;
            // Nullable so the finally block restores 0x81 only if it was actually read; a failure
            // at the first check leaves it untouched.
            byte? ConFig81Bak = null;
            // Rows are written top to bottom as address and value pairs.
            byte[,] psc_enter_config = new byte[,] {
                { 0x81, 0x00 }, // CONFIG 81H set 00 to PSCi (Select PSC 0xa0h)
                { 0x83, 40 }, // CONFIG 83H set PSC address with Write bit 0 (PSC address A0)
                { 0x90, 1 }, // CONFIG 90H set I2C host number 1 (SMBus1)
            };
            try
            {
                status = ReadECConfig(ECConfigType.EC1_1, 0x80);
                if (!((byte)(status & 0x80) == 0x80))
                {
                    throw new Exception(string.Format("Config 80h bit7 is Zero val = {0:X2}h", status));
                }
                ConFig81Bak = ReadECConfig(ECConfigType.EC1_1, 0x81);

                for (i = 0; i < 3; i++) 
                {
                    if (!WriteECConfig(ECConfigType.EC1_1, psc_enter_config[i, 0], psc_enter_config[i, 1]))
                    {
                        throw new Exception(string.Format("Write at {0:X2} val = {1:X2}", psc_enter_config[i, 0], psc_enter_config[i, 1]));
                    }
                }

                // CONFIG 91H is select subcode 0xe0, Register index 0x00 
                if (!WriteECConfig(ECConfigType.EC1_1, 0x91, 0xe0)) 
                {
                    throw new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x91, 0xe0));
                }
                // CONFIG 82H write 1 and Start command
                if (!WriteECConfig(ECConfigType.EC1_1, 0x82, 1))
                {
                    throw new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x82, 0x01));
                }
                // Poll CONFIG 80H until it reads 80h, re-checking every 10ms
                status = 0x00;
                // At most 5 reads with a 10 ms sleep after each miss, about 50 ms in total, before
                // the check below throws.
                for (j = 0x00; j < 5; j++)
                {
                    status = ReadECConfig(ECConfigType.EC1_1, 0x80);
                    if (status == 0x80)
                    {
                        break;
                    }
                    Thread.Sleep(0x0A);
                }
                if (status != 0x80)
                {
                    throw new Exception(string.Format("Error at {0:X2} is not 80h /  val = {1:X2}", 0x80, status));
                }
                // Check CONFIG 9fh for status code.
                status = 0x00;
                // At most 20 reads, about 200 ms of sleeping, while waiting for the 0x92 status.
                for (i = 0x00; i < 20; i++)
                {
                    status = ReadECConfig(ECConfigType.EC1_1, 0x9F);
                    if (status == 0x92)
                    {
                        break;
                    }
                    Thread.Sleep(0x0A);
                }
                if (status != 0x92)
                {
                    throw new Exception(string.Format("Error at {0:X2} is not 92h /  val = {1:X2}", 0x9f, status));
                }
                // Check CONFIG 9AH value for major version.
                VerMajor = ReadECConfig(ECConfigType.EC1_1, 0x9A);
                // CONFIG 91H is select subcode 0xe1, , Register Bank 0xE1, Register index 0x00
                if (!WriteECConfig(ECConfigType.EC1_1, 0x91, 0xe1))
                {
                    throw new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x91, 0xe1));
                }
                // CONFIG 82H write 1 and Start command
                if (!WriteECConfig(ECConfigType.EC1_1, 0x82, 1))
                {
                    throw new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x82, 0x01));
                }
                // Poll CONFIG 80H until it reads 80h, re-checking every 10ms
                status = 0x00;
                for (j = 0x00; j < 5; j++)
                {
                    status = ReadECConfig(ECConfigType.EC1_1, 0x80);
                    if (status == 0x80)
                    {
                        break;
                    }
                    Thread.Sleep(0x0A);
                }
                if (status != 0x80)
                {
                    throw new Exception(string.Format("Error at {0:X2} is not 80h /  val = {1:X2}", 0x80, status));
                }
                // Check CONFIG 9fh for status code.
                status = 0x00;
                for (i = 0x00; i < 20; i++)
                {
                    status = ReadECConfig(ECConfigType.EC1_1, 0x9F);
                    if (status == 0x92)
                    {
                        break;
                    }
                    Thread.Sleep(0x0A);
                }
                if (status != 0x92)
                {
                    throw new Exception(string.Format("Error at {0:X2} is not 92h /  val = {1:X2}", 0x9f, status));
                }
                // Check CONFIG 9AH value for Minior version.
                VerMinior = ReadECConfig(ECConfigType.EC1_1, 0x9A);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (ConFig81Bak.HasValue)
                {
                    WriteECConfig(ECConfigType.EC1_1, 0x81, ConFig81Bak.Value);
                }
            }
            // Major is printed in plain hex and minor as two hex digits, so 3 and 0x10 give
            // "v3.10".
            return string.Format(@"v{0:X}.{1:X2}", VerMajor, VerMinior);
        }

        /// <summary>
        /// Casts controller register 0x26 straight to DockerStatus, so a byte that matches no
        /// member comes back as an unnamed value rather than failing.
        /// </summary>
        public DockerStatus GetDockerStatus()
        {
            return ((DockerStatus)(ReadECConfig(ECConfigType.EC1_1, 0x26)));
        }

        /// <summary>
        /// True when bit 0 of controller register 0x03 is set; other bits are ignored.
        /// </summary>
        public bool IsACOnline()
        {
            return (((ReadECConfig(ECConfigType.EC1_1, 0x03) & 0x01) == 0x01) ? true : false);
        }

        /// <summary>
        /// Check if Solvimex Manufacture
        /// </summary>
        /// <returns>
        /// true  : Solvimex Manufacture Machine
        /// false : Other Machine
        /// </returns>
        public bool IsSolvimexManufacture()
        {
            bool ret = false;
            RegistryKey key = null;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(Reg_ACPI_Inhouse, false);
                ret = (key != null)?(true):(ret);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (null != key)
                {
                    key.Close();
                }
            }
            return (ret);
        }

        /// <summary>
        /// Delegates to the overload with out parameters and discards the raw arrays.
        /// </summary>
        public SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo> GetDigitalDisplayPortInfo()
        {
            uint[] exarray = null;
            uint[] typearray = null;
            uint[] plugarray = null;
            uint[] priorarray = null;

            return GetDigitalDisplayPortInfo(out exarray, out typearray, out plugarray, out priorarray);
        }

        /// <summary>
        /// Public entry to the decoder; it touches no hardware, so it works with arrays from any
        /// source.
        /// </summary>
        public static SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo> GetDigitalDisplayPortInfoFromArray(uint[] exarray, uint[] typearray, uint[] plugarray, uint[] priorarray)
        {
            return getDigitalDisplayPortInfoFromArray(exarray, typearray, plugarray, priorarray);
        }

        /// <summary>
        /// Static, so values set here are shared by every BIOSHandler in the process.
        /// </summary>
        public static bool IsOverrideDigitalDisplayPortInfo {get; set;}
        public static bool OverridedIsSupportGetDigitalDisplayPortInfo { get; set; }
        public static SortedDictionary<int, Solvimex.Display.DigitalDisplayGroupInfo> OverridedDigitalDisplayPortInfo { get; set; }


        /// Private implementation of Dispose pattern.     
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                TVald tempTVald = tvald;
                if (tempTVald != null)
                {
                    tempTVald.Dispose();
                    tvald = null;
                }
            }
        }

        /// Public implementation of Dispose pattern callable by consumers. 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);          
        }
    }

}

/*
 * Reads firmware and embedded-controller identity data in two ways: by scanning fixed memory
 * windows for signature strings, and by reading controller configuration registers. A signature
 * search returns an absolute address or 0. The getters then read fixed-length strings at offsets
 * from that address or from fixed addresses. The controller getters test the low nibble of
 * register 00h to choose between reading registers and reading a table located by its signature.
 */
using System;
using System.Security.Permissions;

namespace Solvimex.BIOS
{
    internal partial class BIOSHandler : TVald
    {
		/// <summary>
		/// Scans byte by byte from baseAddress and returns the absolute address of the first match,
		/// or 0 when there is none, so 0 means not found. An empty signature or one longer than the
		/// window returns 0 early, which also stops searchLength - signature.Length from wrapping
		/// below zero. An 8-character signature in a 1000h window tests offsets 0 to FF8h, so a
		/// match never runs past the window.
		/// </summary>
		private uint searchString(string signature, uint baseAddress, uint searchLength)
		{
			uint offset;
		 
			if (signature.Length <= 0) 
			{
				return 0;
			}
		 
			if (signature.Length > searchLength) 
			{
				return 0;
			}
		 
			offset = 0;
			string top = signature.Substring(0, 1);
			string btm = signature.Substring(1, signature.Length-1);

			do 
			{
				if (memoryValue2String(offset + baseAddress, 1) == top && memoryValue2String(offset + baseAddress + 1, signature.Length - 1) == btm) 
				{
					return offset + baseAddress;
				}
				offset++;
			} while (offset <= (searchLength - signature.Length));

			return 0;
		}

		/// <summary>
		/// HCI support adds 7 and each signature found adds 1, so the score shows which tests
		/// passed. With no HCI and both signatures found the score is 2, the 'Not support HCI'
		/// case; with HCI and only the SOLVIMEX string it is 8.
		/// </summary>
		public string GetMachineTypeName()
		{
			int nScore = 0;

			nScore += IsSupportHCI() ? 7 : 0;

			if (searchString("SOLVIMEX", 0xFE000, 0x1000) > 0)
			{
				nScore++;
			}

			if (getSignatureBaseAddress("$BID") > 0)
			{
				nScore++;
			}

			switch (nScore)
			{
				case 0:		// 0
					return "Non-Solvimex Bios";
				case 1:		// 1
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
					return "SOLVIMEX Bios(Not support HCI)";
				case 7:		// 7
					return "Non-Solvimex Bios(Support HCI)";
				case 8:		// 8
					return "Solvimex Bios(without HCI 0069H function)";
				case 9:
					return "Solvimex Bios(with HCI 0069H function)";
				default:
					return "Other undefined Machine";
			}
		}

        public string GetBoolBlockVersion()
        {
			// When $BID is found the version is the 8 characters at 0Ch past it; otherwise it is 6
			// characters at a fixed address.
			uint baseAddress = getSignatureBaseAddress("$BID");
			if (baseAddress > 0)
			{
				return memoryValue2String((baseAddress + 0x0C), 8);
			}
			else
			{
				return memoryValue2String((0xFFFF0000 + 0xC018), 6);
			}
        }

        public string GetSystemBIOSVersion()
        {
			return memoryValue2String((0xFE000 + 8), 7);
        }

		public string GetSystemBIOSDate()
		{
			return memoryValue2String((0xFFFF5), 8);
		}

        public string GetECType()
        {
			return memoryValue2String((0xFFFF0000 + 0xC020), 4);
        }

        public byte GetECRegister00()
        {
			return ReadECConfig(ECConfigType.EC1_1, (byte)0x00);
        }

        /// <summary>
        /// The version is the 6 characters starting 19 bytes after the signature match; the method
        /// returns null when the signature is absent.
        /// </summary>
        public string GetVBIOSVersion()
        {
			uint nPointer = searchString("SOLVIMEX", 0xC0000, 0x2000);
			if (nPointer > 0)
			{
				return memoryValue2String(nPointer + 19, 6);
			}

			return null;
        }

        /// <summary>
        /// A low nibble of 1 in register 00h selects major and minor from registers C1h and C0h.
        /// Otherwise the word comes from the SCT table, and the method returns null when that table
        /// is also absent.
        /// </summary>
        public string GetECVersion()
        {
			if ((ReadECConfig(ECConfigType.EC1_1, 0) & 0x0F) == 1)
			{
				return string.Format("v{0:X}.{1:X2}", ReadECConfig(ECConfigType.EC1_1, 0xC1), ReadECConfig(ECConfigType.EC1_1, 0xC0));
			}
			else
			{
				uint baseAddress = getSignatureBaseAddress("SCT");
				if (baseAddress > 0)
				{
					ushort ver = ced(baseAddress + 0xF0000 + 0x20);
					// The word holds major in the low byte and minor in the high byte, so 0512h
					// gives major 12h and minor 05h, printed as v12.05.
					return string.Format("v{0:X}.{1:X2}", ver & 0xff, ver >> 8);
				}
			}

			return null;
        }

        /// <summary>
        /// Works on the register path only; any other low nibble in register 00h gives null.
        /// </summary>
        public string GetKBCVersion()
        {
			if ((ReadECConfig(ECConfigType.EC1_1, 0x00) & 0x0F) == 1)
			{
				return string.Format("v{0:X}.{1:X2}", ReadECConfig(ECConfigType.EC1_1, 0xCE), ReadECConfig(ECConfigType.EC1_1, 0xCD));
			}

			return null;
        }

		/// <summary>
		/// Makes the same choice as GetECVersion, using registers C5h and C4h and the table word at
		/// offset 1Eh.
		/// </summary>
		public string GetPSCVersion()
		{
			if ((ReadECConfig(ECConfigType.EC1_1, 0x00) & 0x0F) == 1)
			{
				return string.Format("v{0:X}.{1:X2}", ReadECConfig(ECConfigType.EC1_1, 0xC5), ReadECConfig(ECConfigType.EC1_1, 0xC4));
			}
			else
			{
				uint baseAddress = getSignatureBaseAddress("SCT");
				if (baseAddress > 0)
				{
					ushort ver = ced(baseAddress + 0xF0000 + 0x1E);
					return string.Format("v{0:X}.{1:X2}", ver & 0xff, ver >> 8);
				}
			}

			return null;
		}

		/// <summary>
		/// Reads two bytes over the controller's I2C bridge, from addresses E0h and E1h, as major
		/// and minor. Each read sets the address and size, waits for 80h in register 80h and then
		/// 92h in register 9Fh, and takes register 9Ah. Any failed write or timeout throws.
		/// </summary>
		public string GetPSCVersionByI2C()
		{
			byte primaryVersion = 0x00;
			byte secondaryVersion = 0x00;

			byte b_i2csw	= 0x00;
			byte b_i2csta	= 0x00;
			byte? bak_0x81	= null;

			try
			{
				// Bit 7 of register 80h must be set before anything is written.
				b_i2csw = ReadECConfig(ECConfigType.EC1_1, 0x80);
				if ((b_i2csw & 0x80) != 0x80)
				{
					throw (new Exception(string.Format("Config 80h bit7 is Zero val = {0:X2}h", b_i2csw)));
				}

				// Saved so the channel setting can be written back after both reads or on failure.
				bak_0x81 = ReadECConfig(ECConfigType.EC1_1, 0x81);
							
				//	チャネル設定
				//	0x81	0x00	FourCh Ch0/Ch1 Type				
				//	0x83	0x28E	SParameter(1MHz=0x28)			
				//	0x90	0x01	MS First 					
				byte[,] set_offset_value_array = {	{ 0x81, 0x00},		// I2Cchannel setting bit0-2
													{ 0x83, 0x28},		// SCLK set 1MHz
													{ 0x90, 0x01}};		// MSFirst setting

				for (int cnt = 0; cnt < 3; cnt ++)
				{
					if(!WriteECConfig(ECConfigType.EC1_1, set_offset_value_array[cnt, 0], set_offset_value_array[cnt, 1]))
					{
						throw (new Exception(string.Format("Write at {0:X2} val = {1:X2}", set_offset_value_array[cnt, 0],set_offset_value_array[cnt, 1])));
					}
				}

				if(!WriteECConfig(ECConfigType.EC1_1, 0x91, 0xE0))								// Configration setting Register Addr Set byte
				{
					throw (new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x91,0xE0)));
				}

				if(!WriteECConfig(ECConfigType.EC1_1, 0x82, 0x01))								// Configration setting Register Read Size Set byte
				{
					throw (new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x82, 0x01)));
				}

				b_i2csta = 0x00;
				// Polls up to 5 times, 10 ms apart, about 50 ms in all. The byte must equal 80h
				// exactly, so any other set bit counts as not ready.
				for (int timeout = 0; timeout < 5; timeout++)
				{
					b_i2csta = ReadECConfig(ECConfigType.EC1_1, 0x80);
					if (b_i2csta != 0x80)
					{
						System.Threading.Thread.Sleep(10);
						continue;
					}
					else
					{
						break;
					}
				}

				if (b_i2csta != 0x80)
				{
					throw (new Exception(string.Format("Error at {0:X2} is not 80h /  val = {1:X2}", 0x80, b_i2csta)));
				}

				b_i2csta = 0x00;
				// Polls up to 20 times, about 200 ms, before the data byte is taken.
				for (int timeout = 0; timeout < 20; timeout++)
				{
					b_i2csta = ReadECConfig(ECConfigType.EC1_1, 0x9F);

					if (b_i2csta != 0x92)
					{
						System.Threading.Thread.Sleep(10);
						continue;
					}
					else
					{
						break;
					}
				}

				if(b_i2csta != 0x92)
				{
					throw (new Exception(string.Format("Error at {0:X2} is not 92h /  val = {1:X2}", 0x9F, b_i2csta)));
				}

				primaryVersion = ReadECConfig(ECConfigType.EC1_1, 0x9A);   

				// Runs the same sequence again for address E1h.
				if(!WriteECConfig(ECConfigType.EC1_1, 0x91, 0xE1))								// Configration setting Register Addr Set byte
				{
					throw (new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x91,0xE1)));
				}

				if(!WriteECConfig(ECConfigType.EC1_1, 0x82, 0x01))								// Configration setting Register Read Size Set byte
				{
					throw (new Exception(string.Format("Write at {0:X2} val = {1:X2}", 0x82, 0x01)));
				}	

				b_i2csta = 0x00;
				for (int timeout = 0; timeout < 5; timeout++)
				{
					b_i2csta = ReadECConfig(ECConfigType.EC1_1, 0x80);
					if (b_i2csta != 0x80)
					{
						System.Threading.Thread.Sleep(10);
						continue;
					}
					else
					{
						break;
					}
				}

				if (b_i2csta != 0x80)
				{
					throw (new Exception(string.Format("Error at {0:X2} is not 80h /  val = {1:X2}", 0x80, b_i2csta)));
				}

				b_i2csta = 0x00;
				for (int timeout = 0; timeout < 20; timeout++)
				{
					b_i2csta = ReadECConfig(ECConfigType.EC1_1, 0x9F);

					if (b_i2csta != 0x92)
					{
						System.Threading.Thread.Sleep(10);
						continue;
					}
					else
					{
						break;
					}
				}

				if(b_i2csta != 0x92)
				{
					throw (new Exception(string.Format("Error at {0:X2} is not 92h /  val = {1:X2}", 0x9F, b_i2csta)));
				}

				secondaryVersion = ReadECConfig(ECConfigType.EC1_1, 0x9A);

			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (bak_0x81.HasValue)
				{
					WriteECConfig(ECConfigType.EC1_1, 0x81, bak_0x81.Value);
				}
			}

			return string.Format("v{0:X}.{1:X2}", primaryVersion, secondaryVersion);
		}

		/// <summary>
		/// Casts the raw register 26h byte to DockerStatus, so a value with no named member passes
		/// through unchanged.
		/// </summary>
		public DockerStatus GetDockerStatus()
		{
			return (DockerStatus)(ReadECConfig(ECConfigType.EC1_1, 0x26));
		}
    }
}

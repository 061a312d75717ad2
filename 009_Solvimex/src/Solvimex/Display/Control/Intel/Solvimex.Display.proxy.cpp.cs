/*
 * Rewrites the reported connector type of digital display paths on Intel and AMD GPUs using bits
 * from a display hotkey word, and declares the enums, flag sets and COM-visible interfaces the
 * display layer shares. Each Converter first checks OS, GPU and workaround index through the
 * inherited IsTarget, then checks the flag words, then collects available DVI, HDMI and external
 * DisplayPort targets into a list ordered by TargetID. Connector types picked from the hotkey word
 * are handed out in that order, so the lowest TargetID gets the first port's type. Each chosen
 * path gets OutputConnectorAlias set and IsUseOutputConnectorAlias turned on, and paths with no
 * chosen type keep their reported connector.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
	/// <summary>
	/// Intel workaround that maps the DP and DVI bits of the hotkey word onto the first one or two
	/// digital targets.
	/// </summary>
	internal class WA_0008_Convert_intel_digital_as_dpdvi : WorkAroundFramework
	{
		/// <summary>
		/// Returns early unless IsTarget accepts the GPU type and the capability word has both the
		/// DP and DVI bits; otherwise it changes the paths of item in place.
		/// </summary>
		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			if (!IsTarget(WA_0008_Convert_intel_digital_as_dpdvi.targetOS,
				WA_0008_Convert_intel_digital_as_dpdvi.targetGPU,
				WA_0008_Convert_intel_digital_as_dpdvi.indexwa,
				gputype))
			{
				return;
			}
			// Both capability bits are required, so a machine reporting only one of DP or DVI gets
			// no alias at all.
			if ((capableflag & (uint)TosDisplayHotkeyFlag.DP_Connected) != (uint)TosDisplayHotkeyFlag.DP_Connected
				|| (capableflag & (uint)TosDisplayHotkeyFlag.DVI_Connected) != (uint)TosDisplayHotkeyFlag.DVI_Connected)
			{
				return;
			}

			{
				// Keys are TargetIDs and values are positions in item, so Values walks the paths
				// in ascending TargetID order rather than in item order. SortedList.Add throws
				// ArgumentException if two qualifying paths share a TargetID.
				SortedList<uint, int> si = new SortedList<uint, int>();
				for (int i = 0; i < item.Count; i++)
				{
					DisplayPathInfo path = item[i];
					// Only paths with an available target and a DVI, HDMI or external DP connector
					// are candidates; analog, embedded and internal outputs are never relabelled.
					if (path.IsTargetAvailable)
					{
						OutputTechnology ot = path.OutputConnector;
						if (ot == OutputTechnology.DVI
							|| ot == OutputTechnology.HDMI
							|| ot == OutputTechnology.DISPLAYPORT_EXTERNAL)
						{
							si.Add(path.TargetID, i);
						}
					}
				}
				// With no candidate there is nothing to relabel; this also keeps ai non-empty, so
				// ai[0] below is a valid index.
				if (si.Count < 1)
				{
					return;
				}
				// One slot per candidate in TargetID order; Unknown marks a slot whose path keeps
				// its driver-reported connector.
				OutputTechnology[] ai = new OutputTechnology[si.Count];
				{
					for (int i = 0; i < ai.Length; i++)
					{
						ai[i] = OutputTechnology.Unknown;
					}
				}

				// hf keeps only the DP bit so the DVI branch below can test it again.
				uint hf = hotkeyflag & (uint)TosDisplayHotkeyFlag.DP_Connected;
				if (hf == (uint)TosDisplayHotkeyFlag.DP_Connected)
				{
					ai[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
				}
				// With both DP and DVI set, DP takes the lowest TargetID and DVI the next, if
				// there is one. Example: hotkeyflag 0x28 with targets 5, 2, 9 at positions 0, 1, 2
				// gives keys 2, 5, 9, so item[1] becomes DISPLAYPORT_EXTERNAL, item[0] becomes DVI
				// and item[2] is unchanged.
				if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DVI_Connected) == (uint)TosDisplayHotkeyFlag.DVI_Connected)
				{
					if (hf != (uint)TosDisplayHotkeyFlag.DP_Connected)
					{
						ai[0] = OutputTechnology.DVI;
					}
					else
					{
						ai[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
						if (ai.Length > 1)
						{
							ai[1] = OutputTechnology.DVI;
						}
					}
				}
				{
					// Writes each chosen type to the path at the same sorted position and sets the
					// flag that makes the alias take effect.
					for (int i = 0; i < ai.Length; i++)
					{
						if (ai[i] != OutputTechnology.Unknown)
						{
							int j = si.Values[i];
							item[j].OutputConnectorAlias = ai[i];
							item[j].IsUseOutputConnectorAlias = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// These three values are passed to IsTarget; targetOS is an OSType flag set covering XP,
		/// Vista and Win7.
		/// </summary>
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.XP | OSType.Vista | OSType.Win7;
		private static uint indexwa = 0x0008;
	}
}

namespace Solvimex.Display.Control.AMD
{
	/// <summary>
	/// AMD workaround that labels up to two digital targets as DisplayPort or HDMI, first from the
	/// DP/HDMI bits and then from the DP2/HDMI2 bits.
	/// </summary>
	internal class WA_0004_Convert_amd_digital_as_dpdvihdmi : WorkAroundFramework
	{
		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			if (!IsTarget(WA_0004_Convert_amd_digital_as_dpdvihdmi.targetOS,
				WA_0004_Convert_amd_digital_as_dpdvihdmi.targetGPU,
				WA_0004_Convert_amd_digital_as_dpdvihdmi.indexwa,
				gputype))
			{
				return;
			}
			// Requires both the DP and HDMI capability bits plus at least one of DP2 or HDMI2; any
			// other capability word leaves the paths unchanged.
			if ((capableflag & (uint)TosDisplayHotkeyFlag.DP_Connected) != (uint)TosDisplayHotkeyFlag.DP_Connected
				|| (capableflag & (uint)TosDisplayHotkeyFlag.HDMI_Connected) != (uint)TosDisplayHotkeyFlag.HDMI_Connected)
			{
				return;
			}
			if ((capableflag & (uint)TosDisplayHotkeyFlag.DP2_Connected) != (uint)TosDisplayHotkeyFlag.DP2_Connected
				&& (capableflag & (uint)TosDisplayHotkeyFlag.HDMI2_Connected) != (uint)TosDisplayHotkeyFlag.HDMI2_Connected)
			{
				return;
			}

			{
				SortedList<uint, int> si = new SortedList<uint, int>();
				for (int i = 0; i < item.Count; i++)
				{
					DisplayPathInfo path = item[i];
					if (path.IsTargetAvailable)
					{
						OutputTechnology ot = path.OutputConnector;
						if (ot == OutputTechnology.DVI
							|| ot == OutputTechnology.HDMI
							|| ot == OutputTechnology.DISPLAYPORT_EXTERNAL)
						{
							si.Add(path.TargetID, i);
						}
					}
				}
				if (si.Count < 1)
				{
					return;
				}
				// index counts how many sorted targets the first port used, 0 or 1, and picks the
				// target for the second port.
				int index = 0;
				{
					OutputTechnology ot = OutputTechnology.Unknown;
					// DP wins over HDMI when both bits are set in the hotkey word.
					if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP_Connected) == (uint)TosDisplayHotkeyFlag.DP_Connected)
					{
						ot = OutputTechnology.DISPLAYPORT_EXTERNAL;
					}
					else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI_Connected) == (uint)TosDisplayHotkeyFlag.HDMI_Connected)
					{
						ot = OutputTechnology.HDMI;
					}
					if (ot != OutputTechnology.Unknown)
					{
						int x = si.Values[0];
						item[x].OutputConnectorAlias = ot;
						item[x].IsUseOutputConnectorAlias = true;
						index++;
					}
				}
				// With one candidate and the first port assigned, index + 1 is 2 and the second
				// port is skipped. If the first port found no bit, index stays 0 and a DP2 or
				// HDMI2 bit labels the lowest TargetID instead.
				if (si.Count >= index + 1)
				{
					OutputTechnology ot = OutputTechnology.Unknown;
					if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP2_Connected) == (uint)TosDisplayHotkeyFlag.DP2_Connected)
					{
						ot = OutputTechnology.DISPLAYPORT_EXTERNAL;
					}
					else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI2_Connected) == (uint)TosDisplayHotkeyFlag.HDMI2_Connected)
					{
						ot = OutputTechnology.HDMI;
					}
					if (ot != OutputTechnology.Unknown)
					{
						int x = si.Values[index];
						item[x].OutputConnectorAlias = ot;
						item[x].IsUseOutputConnectorAlias = true;
					}
				}
			}
		}

		/// <summary>
		/// Limited through IsTarget to AMD on Vista and Win7.
		/// </summary>
		private static GPUType targetGPU = GPUType.AMD;
		private static OSType targetOS = OSType.Vista | OSType.Win7;
		private static uint indexwa = 0x0004;
	}

	/// <summary>
	/// AMD workaround that labels the first one or two digital targets from the hotkey word alone,
	/// without reading the capability word.
	/// </summary>
	internal class WA_0005_Convert_amd_digital_as_digital : WorkAroundFramework
	{
		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			if (!IsTarget(WA_0005_Convert_amd_digital_as_digital.targetOS,
				WA_0005_Convert_amd_digital_as_digital.targetGPU,
				WA_0005_Convert_amd_digital_as_digital.indexwa,
				gputype))
			{
				return;
			}
			// Returns unless at least one of the DP, DP2, HDMI or HDMI2 bits is set in hotkeyflag;
			// capableflag is never read here.
			if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP_Connected) != (uint)TosDisplayHotkeyFlag.DP_Connected
				&& (hotkeyflag & (uint)TosDisplayHotkeyFlag.DP2_Connected) != (uint)TosDisplayHotkeyFlag.DP2_Connected
				&& (hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI_Connected) != (uint)TosDisplayHotkeyFlag.HDMI_Connected
				&& (hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI2_Connected) != (uint)TosDisplayHotkeyFlag.HDMI2_Connected)
			{
				return;
			}

			{
				SortedList<uint, int> si = new SortedList<uint, int>();
				for (int i = 0; i < item.Count; i++)
				{
					// Filtering reads a clone of each path, while the aliases below are still
					// written through item[j].
					DisplayPathInfo path = item[i].Clone();
					if (path.IsTargetAvailable)
					{
						OutputTechnology ot = path.OutputConnector;
						if (ot == OutputTechnology.DVI
							|| ot == OutputTechnology.HDMI
							|| ot == OutputTechnology.DISPLAYPORT_EXTERNAL)
						{
							si.Add(path.TargetID, i);
						}
					}
				}
				if (si.Count < 1)
				{
					return;
				}
				OutputTechnology[] ai = new OutputTechnology[si.Count];
				{
					for (int i = 0; i < ai.Length; i++)
					{
						ai[i] = OutputTechnology.Unknown;
					}
				}

				// The first slot prefers HDMI, then DP, then DP2, then HDMI2, so when HDMI and DP
				// are both set DP is not used. The second slot is filled only after an HDMI or DP
				// first slot, with DP2 preferred over HDMI2. Example: hotkeyflag 0x50 (HDMI plus
				// HDMI2) with two candidates labels both as HDMI.
				if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI_Connected) == (uint)TosDisplayHotkeyFlag.HDMI_Connected)
				{
					ai[0] = OutputTechnology.HDMI;
					if (ai.Length > 1)
					{
						if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP2_Connected) == (uint)TosDisplayHotkeyFlag.DP2_Connected)
						{
							ai[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
						}
						else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI2_Connected) == (uint)TosDisplayHotkeyFlag.HDMI2_Connected)
						{
							ai[1] = OutputTechnology.HDMI;
						}
					}
				}
				else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP_Connected) == (uint)TosDisplayHotkeyFlag.DP_Connected)
				{
					ai[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
					if (ai.Length > 1)
					{
						if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP2_Connected) == (uint)TosDisplayHotkeyFlag.DP2_Connected)
						{
							ai[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
						}
						else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI2_Connected) == (uint)TosDisplayHotkeyFlag.HDMI2_Connected)
						{
							ai[1] = OutputTechnology.HDMI;
						}
					}
				}
				else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.DP2_Connected) == (uint)TosDisplayHotkeyFlag.DP2_Connected)
				{
					// DP2 or HDMI2 alone lands in slot 0, so a lone second-port bit labels the
					// lowest TargetID.
					ai[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
				}
				else if ((hotkeyflag & (uint)TosDisplayHotkeyFlag.HDMI2_Connected) == (uint)TosDisplayHotkeyFlag.HDMI2_Connected)
				{
					ai[0] = OutputTechnology.HDMI;
				}

				{
					// Same write-back as the Intel converter: sorted position i maps to item index
					// si.Values[i].
					for (int i = 0; i < ai.Length; i++)
					{
						if (ai[i] != OutputTechnology.Unknown)
						{
							int j = si.Values[i];
							item[j].OutputConnectorAlias = ai[i];
							item[j].IsUseOutputConnectorAlias = true;
						}
					}
				}
			}
		}

		private static GPUType targetGPU = GPUType.AMD;
		/// <summary>
		/// Matches only XP, unlike the Vista and Win7 AMD workaround.
		/// </summary>
		private static OSType targetOS = OSType.XP;
		private static uint indexwa = 0x0005;
	}
}

namespace Solvimex.BIOS
{
	/// <summary>
	/// Operation codes for HCI get and set and for SCI open, close, get and set.
	/// </summary>
	internal enum AXType : uint
	{
		GetHCI = 0xFE00,
		SetHCI = 0xFF00,
		OpenSCI = 0xF100,
		CloseSCI = 0xF200,
		GetSCI = 0xF300,
		SetSCI = 0xF400,
	}

	internal enum BXType : uint
	{
		DisplayHotkeyFlag = 0xC000,
		GammaLut = 0xCB,
		MachineID = 0x96,
		DisplayPowerState = 0xBE,
		LCDEDID = 0x75,
		MemAccess = 0x70,
		ECAccess = 0x4D,
	}

	internal enum BaseAddress : uint
	{
		SystemBlockVersion = 0xFE008,
		SystemBlockDate = 0xFFFF5,
		BootBlockVersion = 0xFFFFC018,
		SCTEntry = 0xFE706,
		MachineID1 = 0xFFFFFFFE,
		MachineID2 = 0xFFFFFFFA,
		ECType = 0xFFFFC020,
	}

	/// <summary>
	/// Only Success is zero, so any nonzero code here is an error result.
	/// </summary>
	internal enum HCIErrorCode : uint
	{
		Success = 0x0,
		NotSupport = 0x8000,
		InterfaceNotOpendYet = 0x8200,
		InputDataError = 0x8300,
		WriteProtectError = 0x8400,
		DeviceError = 0x8D00,
	}

	internal enum ECConfigType : uint
	{
		EC1_1 = 0x00,
		EC1_2 = 0x20,
		EC2_1 = 0x30,
		EC2_2 = 0x40,
	}

	internal enum ECAddress : byte
	{
		ACStatus = 0x03,
		DOCKER = 0x26,
	}

	/// <summary>
	/// DOCKKING (0x85) is the union of DOCKPOWERON1, DOCKPOWERON2 and DOCKNOW, so a HasFlag test
	/// against it passes only when all three bits are set.
	/// </summary>
	[FlagsAttribute()]
	public enum DockerStatus : uint
	{
		DOCKKING = 0x85,
		DOCKPOWERON1 = 0x80,
		DOCKPOWERON2 = 0x04,
		DOCKNOW = 0x01,
	}

	internal enum DigitalDisplayPortType : uint
	{
		None = 0x0,
		DisplayPort = 0x1,
		HDMI = 0x2,
		DVI = 0x3,
		DP_RGB = 0x4,
	}

	internal enum DigitalDisplayPortStatus : uint
	{
		Disconnect = 0x0,
		Connect = 0x1,
	}
}

namespace Solvimex.Display
{
	public enum AUXOpType : int
	{
		Native = 0,
		I2C = 1,
		I2C_Status_Req = 2,
		I2C_MOT = 3,
		I2C_MOT_Status_Req = 4,
	}

	public enum ColorFormat : int
	{
		Unknown = 0,
		_8bpp = 1,
		_16bpp = 2,
		_24bpp = 3,
		_32bpp = 4,
	}

	public enum DisplayErrorCode : int
	{
		Success = 0,
		Fail = 1,
		NotSupport = 2,
		RequireNext = 3,
	}

	[FlagsAttribute()]
	public enum DisplayProcFlag : int
	{
		None = 0x0000,
		GetDevice = 0x0001,
		GetResolution = 0x0002,
		SetDevice = 0x0010,
		SetResolution = 0x0020,
	}

	/// <summary>
	/// Every value except Unknown is a single bit, so GPU types can be combined into one mask.
	/// </summary>
	[FlagsAttribute()]
	[Guid("2A452A41-6781-45a4-B71C-0CEF7BF5900E")]
	[ComVisibleAttribute(true)]
	public enum GPUType : int
	{
		Unknown = 0x00000000,
		Generic = 0x00000001,
		Intel = 0x00000002,
		nVIDIA = 0x00000004,
		AMD = 0x00000008,
		nVIDIALegacy = 0x00000010,
		Legacy = 0x00000020,
	}

	[Guid("18DE4700-0CF7-4813-B9B5-1E88DA754739")]
	[FlagsAttribute()]
	[ComVisibleAttribute(true)]
	public enum DisplaySaveFlag : int
	{
		None = 0x0000,
		SaveResolution = 0x0001,
		IdentifyMonitor = 0x0002,
		AddToFavorite = 0x0004,
	}

	[FlagsAttribute()]
	internal enum DriverType : int
	{
		Unknown = 0,
		XPDM = 1,
		WDDM_1_0 = 2,
		WDDM_1_1_PRERELEASE = 4,
		WDDM_1_1 = 8,
	}

	public enum I2CAddress : int
	{
		SegmentPointer = 0x60,
		DDC = 0xA0,
	}

	/// <summary>
	/// One bit per OS so a targetOS field can list several, for example XP | Vista | Win7 = 7.
	/// </summary>
	[FlagsAttribute()]
	public enum OSType : int
	{
		Unknown = 0,
		XP = 1,
		Vista = 2,
		Win7 = 4,
	}

	/// <summary>
	/// All (0xFF) covers every bit used by the other values.
	/// </summary>
	[FlagsAttribute()]
	public enum OperationModeFlag : int
	{
		Size = 1,
		Position = 2,
		Color = 3,
		Rotate = 4,
		All = 0xFF,
	}

	/// <summary>
	/// Unknown (-1) is what the converters use for a slot with no alias; INTERNAL is int.MinValue,
	/// only the top bit set.
	/// </summary>
	public enum OutputTechnology : int
	{
		Unknown = -1,
		HD15 = 0,
		SVIDEO = 1,
		COMPOSITE_VIDEO = 2,
		COMPONENT_VIDEO = 3,
		DVI = 4,
		HDMI = 5,
		LVDS = 6,
		D_JPN = 8,
		SDI = 9,
		DISPLAYPORT_EXTERNAL = 10,
		DISPLAYPORT_EMBEDDED = 11,
		UDI_EXTERNAL = 12,
		UDI_EMBEDDED = 13,
		SDTVDONGLE = 14,
		INTERNAL = -2147483648,
	}

	[FlagsAttribute()]
	public enum PowerControlFunction : int
	{
		None = 0,
		MonitorPower = 1,
		FBC = 2,
	}

	/// <summary>
	/// ON and D0 are both 0 and OFF and D3 are both 4, so each pair names the same value.
	/// </summary>
	[FlagsAttribute()]
	public enum PowerState : int
	{
		ON = 0,
		D0 = 0,
		D1 = 1,
		D2 = 2,
		D3 = 4,
		OFF = 4,
	}

	public enum Rotation : int
	{
		Idintify = 0,
		Rotate0 = 1,
		Rotate90 = 2,
		Rotate180 = 3,
		Rotate270 = 4,
	}

	public enum ScalingType : int
	{
		Unknown = 0,
		Identity = 1,
		Centered = 2,
		Stretched = 3,
		AspectRatioCenterdMax = 4,
		Custom = 5,
		Preferred = 0x80,
	}

	/// <summary>
	/// Interlaced and Interlaced_UpperFieldFirst are the same value, 2.
	/// </summary>
	public enum ScanlineOrdering : int
	{
		Unknown = 0,
		Progressive = 1,
		Interlaced = 2,
		Interlaced_UpperFieldFirst = 2,
		Interlaced_LowerFieldFirst = 3,
	}

	public enum Topology : int
	{
		Unknown = 0,
		Single = 1,
		Single_External = 2,
		Clone = 3,
		Extend = 4,
		Swap12 = 5,
		Twin = 6,
		Zoom = 7,
		Configuration = 8,
		AddFavorite = 9,
	}

	/// <summary>
	/// Hotkey_Enabled is 0, so enabled means the Hotkey_Disabled bit is clear. The bits from 0x08
	/// to 0x80 are the connector bits the converters test in capableflag and hotkeyflag.
	/// </summary>
	[FlagsAttribute()]
	public enum TosDisplayHotkeyFlag : int
	{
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

	[Guid("AE9CF7F8-829D-4a47-A074-E15F555EA230")]
	[ComVisibleAttribute(true)]
	public enum TransactionMode : int
	{
		Start = 0x0000,
		Stop = 0x0001,
	}

	/// <summary>
	/// Dual COM interface; each MarshalAs U1 makes a bool cross the boundary as a single byte.
	/// </summary>
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[Guid("B69F8312-A964-47ce-9A3C-103F5FCF7FFA")]
	[ComVisibleAttribute(true)]
	public interface IDisplayManager : IDisposable
	{
		string[] GetAllDisplayKeys();

		string[] GetAvailableDisplayKeys(ref string curkey, [MarshalAs(UnmanagedType.U1)] bool isRecursiveAll);

		string[] GetAvailableDisplayKeys(ref string curkey);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SaveCurrentDisplayState(string name, DisplaySaveFlag flag);

		[return: MarshalAs(UnmanagedType.U1)]
		bool RestoreDisplayState(string key);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SetDisplayState(DisplayItem item);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SetDisplayState(DisplayItem item, [MarshalAs(UnmanagedType.U1)] bool isstore, DisplaySaveFlag flag);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SetDisplayStateTest(DisplayItem item);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SetDisplayResolution(DisplayItem item);

		string[] GetXMLByCurrentDisplayState();

		[return: MarshalAs(UnmanagedType.U1)]
		bool RenameDisplayItem(string key, string name);

		void DeleteDisplayItem(string key);

		DisplayItem GetDisplayAllPathInfos();

		DisplayItem GetAvailableDisplays();

		DisplayItem GetCurrentDisplayState();

		DisplayItem GetDisplayItem(int i);

		DisplayItem GetDisplayItem(string key);

		DisplayItem GetDisplayItemInfo(int i);

		DisplayItem GetDisplayItemInfo(string key);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SwapOrderOfKeys(string key1, string key2);

		[return: MarshalAs(UnmanagedType.U1)]
		bool MoveOrderBeforeOfKey(string key, string beforekey);

		[return: MarshalAs(UnmanagedType.U1)]
		bool MoveOrder(string key, int index);

		void SetDisplayItemShow(string key, [MarshalAs(UnmanagedType.U1)] bool isshow);

		int GetUsableNumOfConnectorsInExtend();

		int GetUsableNumOfConnectorsInClone();

		void RestoreDefault();

		void SetCurrentForPanic();

		void SyncDatabase();

		[return: MarshalAs(UnmanagedType.U1)]
		bool ZoomResolution();

		[return: MarshalAs(UnmanagedType.U1)]
		bool GetFavoriteItem();

		void SetFavoriteItem([MarshalAs(UnmanagedType.U1)] bool isShow);

		[return: MarshalAs(UnmanagedType.U1)]
		bool SetTransaction(TransactionMode mode);

		GPUType GetUsedGPUType();

		[return: MarshalAs(UnmanagedType.U1)]
		bool SaveDisplahPathInfo(DisplayPathInfo path);

		DisplayPathInfo LoadDisplayPathInfo(DisplayPathInfo path);

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsSavedDisplayPathInfo(DisplayPathInfo path);

		TargetModeInfo GetPreferredMode(DisplayPathInfo path);
	}
}

namespace Solvimex.Display.Color.DataType
{
	/// <summary>
	/// White and All are both 0x0E, the union of Red, Green and Blue; bit 0x01 is not used.
	/// </summary>
	[FlagsAttribute()]
	public enum ColorChannel : int
	{
		Red = 0x02,
		Green = 0x04,
		Blue = 0x08,
		White = 0x0E,
		All = 0x0E,
	}

	/// <summary>
	/// All (0x1F) is the union of the five parameters.
	/// </summary>
	[FlagsAttribute()]
	public enum ColorParam : int
	{
		Gamma = 0x01,
		Brightness = 0x02,
		Contrast = 0x04,
		Hue = 0x08,
		Saturation = 0x10,
		All = 0x1F,
	}
}

namespace Solvimex.Display.Control
{
	/// <summary>
	/// Callback that GetAvailableDisplays receives to obtain a DisplayItem for an integer index.
	/// </summary>
	public delegate DisplayItem QueryMultiPath(int index);

	/// <summary>
	/// Contract for a GPU-specific display backend; most setters report through DisplayErrorCode,
	/// and the getters that return an error code take the path by ref.
	/// </summary>
	public interface IDisplayDevice : IDisposable
	{
		DisplayErrorCode SetCurrentDisplay(DisplayItem item);

		DisplayErrorCode SetCurrentDisplayTest(DisplayItem item);

		DisplayErrorCode SetPrimaryResolution(DisplayItem item);

		DisplayErrorCode SetResolution(DisplayItem item);

		DisplayItem GetCurrentDisplay();

		DisplayItem GetAllDisplayPaths();

		string[] GetAvailableDisplays(QueryMultiPath queryMultiPath);

		byte[] GetEDID(DisplayPathInfo path);

		byte[] GetEDIDbyI2C(DisplayPathInfo path);

		TargetModeInfo GetPreferredMode(DisplayPathInfo path);

		DisplayErrorCode SetGammaRamp(DisplayPathInfo path);

		DisplayErrorCode GetGammaRamp(ref DisplayPathInfo path);

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsSupportedGammaRamp3D();

		DisplayErrorCode SetGammaRamp3D(DisplayPathInfo path);

		DisplayErrorCode GetGammaRamp3D(ref DisplayPathInfo path);

		DisplayErrorCode SetColor(DisplayPathInfo path);

		DisplayErrorCode GetColor(ref DisplayPathInfo path);

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsSupported();

		int GetSupportedMultiMonitorsCount();

		int GetSupportedCloneMonitorsCount();

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsNeedNativeAPI();

		DisplayErrorCode GetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current);

		DisplayErrorCode SetMonitorPowerState(DisplayPathInfo path, PowerState state);

		PowerControlFunction GetSupportedPowerControlFunction();

		DisplayErrorCode SetTransaction(TransactionMode mode);

		void RefreshTransaction();

		GPUType GetUsedGPUType();

		GPUType GetGPUType();

		IComparer<DisplayPathInfo> GetComparerForIndexing();

		IComparer<DisplayPathInfo> GetComparerForClone();

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsUseGenerator();
	}
}

namespace Solvimex.Display.Control.NVIDIA
{
	/// <summary>
	/// Four bits per device class: CRT0 to CRT3 in the lowest nibble, TV0 to TV3 from 0x100 to
	/// 0x800 and DFP0 to DFP3 from 0x10000 to 0x80000, so one mask can name several devices.
	/// </summary>
	[FlagsAttribute()]
	internal enum NV_TARGET_DEVICE_MASK : int
	{
		NONE = 0x00000000,
		NV_DEVMASK_CRT0 = 0x00000001,
		NV_DEVMASK_CRT1 = 0x00000002,
		NV_DEVMASK_CRT2 = 0x00000004,
		NV_DEVMASK_CRT3 = 0x00000008,
		NV_DEVMASK_TV0 = 0x00000100,
		NV_DEVMASK_TV1 = 0x00000200,
		NV_DEVMASK_TV2 = 0x00000400,
		NV_DEVMASK_TV3 = 0x00000800,
		NV_DEVMASK_DFP0 = 0x00010000,
		NV_DEVMASK_DFP1 = 0x00020000,
		NV_DEVMASK_DFP2 = 0x00040000,
		NV_DEVMASK_DFP3 = 0x00080000,
	}
}

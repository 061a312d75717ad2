/*
 * Decides whether a display workaround applies on this machine. IsTarget requires the running OS
 * to fall inside the workaround's OS mask and a known GPU flag shared by target and current GPU.
 * It also requires that no disabling value exists under the current user's registry key.
 */
using System;
using Solvimex.BIOS;
using Solvimex.Display.Control;
using Microsoft.Win32;

namespace Solvimex.Display.WorkAround
{
	internal abstract partial class WorkAroundFramework
	{
		private const string Reg_ACPI_Inhouse = @"SYSTEM\CurrentControlSet\Enum\ACPI\TOS6208";


		private static uint generateRegKey(OSType nowOS, GPUType nowGPU)
		{
			// The OS goes in the upper 16 bits and the GPU in the lower 16, so OS 2 with GPU 4
			// gives 0x00020004.
			return ((uint)nowOS << 16) | (uint)nowGPU;
		}

		private static bool isWorkaroundAllowByReg(uint regKeyEnv, uint indexwa) 
		{
			bool result = true;
			const string REG_Simple = @"Software\Solvimex\DisplayConfig\WA";
			RegistryKey type = Registry.CurrentUser.OpenSubKey(REG_Simple);
			if (null != type) 
			{
				// Any value with a name such as "00020004:00000003" disables the workaround,
				// whatever data it holds.
				string regKeyValue = string.Format("{0:X8}:{1:X8}", regKeyEnv, indexwa);
				if (type.GetValue(regKeyValue) != null) 
				{
					result = false;
				}
				type.Close();
			}
			return result;
		}

		protected static bool IsTarget(OSType targetOS, GPUType targetGPU, uint indexwa, GPUType nowGPU)
		{
			OSType nowOS = WorkAroundFramework.GetNowOS();
			// Every bit of the current OS must be included in targetOS.
			if ((nowOS & targetOS) != nowOS) 
			{
				return false;
			}
			foreach (GPUType type in Enum.GetValues(typeof(GPUType))) 
			{
				if (type != GPUType.Unknown && (type & targetGPU) == type && (type & nowGPU) == type) 
				{
					if (isWorkaroundAllowByReg(generateRegKey(nowOS, nowGPU), indexwa)) 
					{
						return true;
					}
				}
			}
			return false;
		}

		// 実行中の OS (Windows NT 5.x = XP, 6.0 = Vista, 6.1 以降 = Win7)。Windows 以外は Unknown
		public static OSType GetNowOS()
		{
			OperatingSystem os = Environment.OSVersion;
			if (os.Platform != PlatformID.Win32NT)
			{
				return OSType.Unknown;
			}
			if (os.Version.Major < 6)
			{
				return (os.Version.Major == 5) ? OSType.XP : OSType.Unknown;
			}
			return (os.Version.Major == 6 && os.Version.Minor == 0) ? OSType.Vista : OSType.Win7;
		}

		protected static bool IsFlagged(uint flag1, uint flag2)
		{
			// True when all bits of flag2 are set in flag1; a flag2 of 0 is always true.
			return (flag1 & flag2) == flag2;
		}

		public static Boolean IsSolvimexManufacture()
		{
			Boolean isSolvimexManufacture = false;
			RegistryKey keySolvimexAcpi = null;
			
			try
			{
				keySolvimexAcpi = Registry.LocalMachine.OpenSubKey(Reg_ACPI_Inhouse);
				// Only the key's existence counts; any exception leaves the result false.
				isSolvimexManufacture = (keySolvimexAcpi != null);
			}
			catch (Exception e) { }
			finally
			{
				if (keySolvimexAcpi != null)
				{
					keySolvimexAcpi.Close();
				}
			}
			return isSolvimexManufacture;
		}
	}
}

/*
 * Relabels Intel digital display paths through connector aliases, choosing the labels from hotkey
 * flags and, in some cases, from NativeMethod.ModelSeries and ModelType. Both converters check
 * IsTarget and the capability mask first. They then collect available DVI, HDMI and external
 * DisplayPort paths in a SortedList keyed by TargetID and fill an array of planned aliases, one
 * slot per candidate in ascending TargetID order. A final loop writes each slot that is not
 * Unknown to its path with SetAt and skips the Unknown slots.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Support;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
	/// <summary>
	/// Convert digital to dp(High)/dvi/hdmi
	/// For dp/dvi, dp/hdmi, dvi/dp
	/// </summary>
	class WA_0004_Convert_intel_digital_as_dpdvihdmi : WorkAroundFramework
	{
		// WorkAround Target
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
		private static uint indexwa = 4;
		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			bool isSwitchePhysicalAddress = false;
			// use Intel only
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
			{
				return;
			}
			// capa check
			if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT) != (uint)WorkAroundHotKeyFuncFlag.DISPORT)
			{
				return;
			}
			if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.HDMI) != (uint)WorkAroundHotKeyFuncFlag.HDMI)
			{
				return;
			}
			if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT2) != (uint)WorkAroundHotKeyFuncFlag.DISPORT2
				&& (capableflag & (uint)WorkAroundHotKeyFuncFlag.HDMI2) != (uint)WorkAroundHotKeyFuncFlag.HDMI2)
			{
				return;
			}

			// search dvi target
			SortedList<uint, int> dvitarget = new SortedList<uint, int>();

			// No adapter path filter is applied here, so every available digital path counts as a
			// candidate.
			for (int i = 0; i < item.Count; i++)
			{
				if (item[i].IsTargetAvailable == false)
				{
					continue;
				}
				if (item[i].OutputConnector == OutputTechnology.DVI
					|| item[i].OutputConnector == OutputTechnology.HDMI
					|| item[i].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
				{
					dvitarget.Add(item[i].TargetID, i);
				}
			}

			if (dvitarget.Count < 1)
			{
				return;
			}
			//TV OutputTechnology set

			OutputTechnology[] spinfo = new OutputTechnology[dvitarget.Count];
			// Unknown in a slot means that path keeps its reported connector.
			for (int i = 0; i < spinfo.Length; i++)
			{
				spinfo[i] = OutputTechnology.Unknown;
			}

			// Each flag is true only when every bit of its mask is present in hotkeyflag.
			bool isDisPlayPort = ((uint)WorkAroundHotKeyFuncFlag.DISPORT & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT;
			bool isHDMI = ((uint)WorkAroundHotKeyFuncFlag.HDMI & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.HDMI;
			bool isDisPlayPort2 = ((uint)WorkAroundHotKeyFuncFlag.DISPORT2 & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT2;
			bool isHDMI2 = ((uint)WorkAroundHotKeyFuncFlag.HDMI2 & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.HDMI2;

			// The branches are tried in order, so when both DisplayPort flags are set every
			// candidate becomes DP whatever the HDMI flags say; for example DISPORT|DISPORT2|HDMI
			// gives all DP.
			if (isDisPlayPort && isDisPlayPort2)
			{
				for (int i = 0; i < spinfo.Length; i++)
				{
					spinfo[i] = OutputTechnology.DISPLAYPORT_EXTERNAL;
				}
				// Only for these ModelSeries and ModelType values does the final loop exchange the
				// two TargetID values it tests.
				if (NativeMethod.ModelSeries == 7 && (NativeMethod.ModelType == 5 || NativeMethod.ModelType == 3))
				{
					// physical addresses of the DisplayPort targets are swapped on these models
					isSwitchePhysicalAddress = true;
				}
			}
			else if (isHDMI && isHDMI2)
			{
				for (int i = 0; i < spinfo.Length; i++)
				{
					spinfo[i] = OutputTechnology.HDMI;
				}
			}
			else if (isDisPlayPort && isHDMI2 || isHDMI && isDisPlayPort2)
			{
				// Because && binds before ||, this branch runs for DISPORT with HDMI2 or for HDMI
				// with DISPORT2. It fills only indexes 0 and 1, so any further candidates stay
				// Unknown.
				bool isSwapped = false;
				if (isHDMI2 && isDisPlayPort)
				{
					// HDMI comes first on these models
					isSwapped = (NativeMethod.ModelSeries == 3 || NativeMethod.ModelSeries == 5)
						&& (NativeMethod.ModelType == 5 || NativeMethod.ModelType == 3);
				}

				// Only DISPORT with HDMI2 on the listed models puts HDMI first. Every other case
				// in this branch, including HDMI with DISPORT2, gives index 0 DP and index 1 HDMI.
				if (isSwapped)
				{
					if (spinfo.Length > 1)
					{
						spinfo[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
					}
					spinfo[0] = OutputTechnology.HDMI;
				}
				else
				{
					spinfo[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
					if (spinfo.Length > 1)
					{
						spinfo[1] = OutputTechnology.HDMI;
					}
				}
			}
			else if ((isHDMI || isHDMI2) && !isDisPlayPort && !isDisPlayPort2)
			{
				// This branch is reached with exactly one HDMI flag and no DisplayPort flag, and
				// that single flag relabels every candidate as HDMI.
				for (int i = 0; i < spinfo.Length; i++)
				{
					spinfo[i] = OutputTechnology.HDMI;
				}
			}
			else if ((isDisPlayPort || isDisPlayPort2) && !isHDMI && !isHDMI2)
			{
				// Exactly one DisplayPort flag and no HDMI flag relabels every candidate as DP;
				// when no flag is set at all, every slot stays Unknown and nothing is written.
				for (int i = 0; i < spinfo.Length; i++)
				{
					spinfo[i] = OutputTechnology.DISPLAYPORT_EXTERNAL;
				}
			}

			// check set?
			for (int i = 0; i < spinfo.Length; i++)
			{
				if (spinfo[i] == OutputTechnology.Unknown)
				{
					continue;
				}
				// Slot i maps to the path with the i-th lowest TargetID.
				int key = dvitarget.Values[i];

				DisplayPathInfo a = item[key];
				a.OutputConnectorAlias = spinfo[i];
				a.IsUseOutputConnectorAlias = true;
				// While swapping is on, a path carrying either of the two tested TargetIDs takes
				// the other value, so if both are present they trade; other TargetIDs are kept.
				if (isSwitchePhysicalAddress && a.TargetID == 0x00000100)
				{
					a.TargetID = 0x00000200;
				}
				else if (isSwitchePhysicalAddress && a.TargetID == 0x00000200)
				{
					a.TargetID = 0x00000100;
				}
				item.SetAt(key, a);
			}
		}
	}
	//----------------------------------------------
	// Convert digital to dvi
	//----------------------------------------------
	/// <summary>
	/// Convert digital to dvi.
	/// </summary>
	class WA_0008_Convert_intel_digital_as_dpdvi : WorkAroundFramework
	{
		// WorkAround Target
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
		private static uint indexwa = 8;

		/// <summary>
		/// This converter requires DISPORT and DVI capability and fills at most the first two
		/// slots, so candidates beyond the second-lowest TargetID are never relabelled.
		/// </summary>
		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			// use Intel only
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
			{
				return;
			}
			// capa check
			if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT) != (uint)WorkAroundHotKeyFuncFlag.DISPORT)
			{
				return;
			}
			if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DVI) != (uint)WorkAroundHotKeyFuncFlag.DVI)
			{
				return;
			}

			// search dvi target
			SortedList<uint, int> dvitarget = new SortedList<uint, int>();

			for (int i = 0; i < item.Count; i++)
			{
				if (item[i].IsTargetAvailable == false)
				{
					continue;
				}

				if (item[i].OutputConnector == OutputTechnology.DVI
					|| item[i].OutputConnector == OutputTechnology.HDMI
					|| item[i].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
				{
					dvitarget.Add(item[i].TargetID, i);
				}
			}

			if (dvitarget.Count < 1)
			{
				return;
			}
			//TV OutputTechnology set
			OutputTechnology[] spinfo = new OutputTechnology[dvitarget.Count];
			for (int i = 0; i < spinfo.Length; i++)
			{
				spinfo[i] = OutputTechnology.Unknown;
			}

			// Support Display Port
			if (((uint)WorkAroundHotKeyFuncFlag.DISPORT & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT)
			{
				// DISPORT labels the lowest-TargetID candidate DP; the DVI check below can
				// overwrite slot 0 or add slot 1.
				spinfo[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
			}

			// CFTS#0000934
			if (((uint)WorkAroundHotKeyFuncFlag.DVI & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DVI)
			{
				// Only Support DVI
				if (((uint)WorkAroundHotKeyFuncFlag.DISPORT & hotkeyflag) != (uint)WorkAroundHotKeyFuncFlag.DISPORT)
				{
					// Example: hotkey DVI alone with two candidates gives slot 0 DVI and leaves
					// slot 1 Unknown, while DISPORT|DVI gives DP and then DVI.
					spinfo[0] = OutputTechnology.DVI;
				}
				else
				{
					spinfo[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
					if (spinfo.Length > 1)
					{
						spinfo[1] = OutputTechnology.DVI;
					}
				}
			}

			// check set?
			for (int i = 0; i < spinfo.Length; i++)
			{
				if (spinfo[i] == OutputTechnology.Unknown)
				{
					continue;
				}
				int key = dvitarget.Values[i];

				DisplayPathInfo a = item[key];
				a.OutputConnectorAlias = spinfo[i];
				a.IsUseOutputConnectorAlias = true;

				item.SetAt(key, a);
			}
		}
	}
}

/*
 * Corrects Intel paths that report a DisplayPort output as DVI or as HDMI by giving one such path
 * a DisplayPort alias. Each converter returns unless IsTarget matches. It then derives from
 * hotkeyflag how many DisplayPort outputs are expected and how many paths of the other type the
 * flags account for, and compares both numbers with the available paths. Only when there are more
 * paths of the other type than accounted for and fewer DP paths than expected is the one with the
 * lowest TargetID relabelled. capableflag is not read.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Support;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel
{
	/// <summary>
	/// Declares only target fields for index 5 and defines no converter.
	/// </summary>
	class WA_0005_Misrecognize_hdmi_as_dvi : WorkAroundFramework
	{
		// WorkAround Target
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
		private static uint indexwa = 5;
	}
	class WA_0006_Misrecognize_dp_as_dvi : WorkAroundFramework
	{
		// WorkAround Target
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
		private static uint indexwa = 6;

		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			// use Intel only
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
			{
				return;
			}

			int i;
			// requires ends as 0, 1 or 2, adding one for each of DISPORT and DISPORT2 in
			// hotkeyflag.
			int requires = 0;
			SortedList<uint, int> target = null;
			// cde is the number of DVI paths the flags account for, either 0 or 1.
			int cde = 0;

			if ((hotkeyflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT) == (uint)WorkAroundHotKeyFuncFlag.DISPORT)
			{
				// expected DisplayPort count
				requires = 1;
			}
			if ((hotkeyflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT2) == (uint)WorkAroundHotKeyFuncFlag.DISPORT2)
			{
				requires += 1;
			}
			if ((hotkeyflag & (uint)WorkAroundHotKeyFuncFlag.DVI) == (uint)WorkAroundHotKeyFuncFlag.DVI)
			{
				// expected DVI count
				cde = 1;
			}

			// Without any DisplayPort flag no DP output is expected, so item is left unchanged.
			if (requires > 0)
			{
				List<int> dispport = new List<int>();
				target = new SortedList<uint, int>();
				for (i = 0; i < item.Count; i++)
				{
					if (item[i].IsTargetAvailable == false)
					{
						continue;
					}
					// DVI paths are keyed by TargetID so the lowest one can be picked; DP paths
					// are only counted.
					switch (item[i].OutputConnector)
					{
						case OutputTechnology.DVI:
							target.Add(item[i].TargetID, i);
							break;
						case OutputTechnology.DISPLAYPORT_EXTERNAL:
							dispport.Add(i);
							break;
					}
				}

				// More DVI and fewer DP paths than expected relabels the lowest-TargetID DVI path as
				// DP. For example, with DISPORT and DVI set, finding 2 DVI and 0 DP relabels the first
				// DVI.
				if (target.Count > cde && dispport.Count < requires)
				{
					if (target.Count > 0)
					{
						int key = target.Values[0];
						DisplayPathInfo item1 = item[key];
						item1.OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
						item1.IsUseOutputConnectorAlias = true;

						item.SetAt(key, item1);
					}
				}
			}
		}
	}
	class WA_0007_Misrecognize_dp_as_hdmi : WorkAroundFramework
	{
		// WorkAround Target
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7 | OSType.Vista | OSType.XP;
		private static uint indexwa = 7;

		/// <summary>
		/// Follows the same steps as the DVI converter above, but HDMI paths are the candidates and
		/// the HDMI flag sets the accounted-for count.
		/// </summary>
		public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
		{
			// use Intel only
			if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
			{
				return;
			}

			int i;
			int requires = 0;
			SortedList<uint, int> target = null;
			int cde = 0;

			if ((hotkeyflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT) == (uint)WorkAroundHotKeyFuncFlag.DISPORT)
			{
				// expected DisplayPort count
				requires = 1;
			}
			if ((hotkeyflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT2) == (uint)WorkAroundHotKeyFuncFlag.DISPORT2)
			{
				requires += 1;
			}
			if ((hotkeyflag & (uint)WorkAroundHotKeyFuncFlag.HDMI) == (uint)WorkAroundHotKeyFuncFlag.HDMI)
			{
				// expected HDMI count
				cde = 1;
			}
			if (requires > 0)
			{
				List<int> dispport = new List<int>();
				target = new SortedList<uint, int>();
				for (i = 0; i < item.Count; i++)
				{
					if (item[i].IsTargetAvailable == false)
					{
						continue;
					}
					switch (item[i].OutputConnector)
					{
						case OutputTechnology.HDMI:
							target.Add(item[i].TargetID, i);
							break;
						case OutputTechnology.DISPLAYPORT_EXTERNAL:
							dispport.Add(i);
							break;
					}
				}

				// Example: DISPORT|DISPORT2|HDMI gives requires 2 and cde 1; finding HDMI paths
				// with TargetIDs 5 and 9 and one DP path relabels only TargetID 5, since at most
				// one path changes per call.
				if (target.Count > cde && dispport.Count < requires)
				{
					if (target.Count > 0)
					{
						int key = target.Values[0];
						DisplayPathInfo item1 = item[key];
						item1.OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
						item1.IsUseOutputConnectorAlias = true;

						item.SetAt(key, item1);
					}
				}
			}
		}
	}
}

/*
 * Gives AMD display paths a DisplayPort or HDMI connector alias when IsTarget accepts this
 * work-around and the capability flags pass two mask checks. It collects the available
 * DisplayPort, DVI and HDMI paths in ascending TargetID order. Hotkey bits then pick an alias for
 * the first path in that order and, after it, for the next one. The aliases are written through
 * item's indexer.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Control.AMD.ADL;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.AMD
{
    class WA_0004_Convert_amd_digital_as_dpdvihdmi : WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            // Nothing happens unless IsTarget accepts this class's OS, GPU and index for gputype.
            if (IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                const uint targetFlagCapability = 0x00000030;
                const uint targetFlagCapabilityPort = 0x000000C0;
                // Both bits of targetFlagCapability must be set, while the port mask checked next
                // needs only one of its bits.
                if ((capableflag & targetFlagCapability) == targetFlagCapability)
                {
                    if ((capableflag & targetFlagCapabilityPort) != 0)
                    {
                        int i;
                        // Keyed by TargetID, so Values come out in ascending TargetID order, and
                        // each value is a path's index in item; Add throws if two qualifying paths
                        // share a TargetID.
                        SortedList<UInt32, int> list = new SortedList<UInt32, int>();
                        for (i = 0; i < item.Count; i++)
                        {
                            DisplayPathInfo path = item[i];

                            // Unavailable targets take no slot, so they never shift which path
                            // counts as first.
                            if (path.IsTargetAvailable == false)
                                continue;

                            switch (path.OutputConnector)
                            {
                                case OutputTechnology.DISPLAYPORT_EXTERNAL:
                                case OutputTechnology.DVI:
                                case OutputTechnology.HDMI:
                                    list.Add(path.TargetID, i);
                                    break;
                            }
                        }

                        if (list.Count >= 1)
                        {
                            int j;
                            int k;
                            OutputTechnology convertOTA;

                            j = 0;

                            convertOTA = OutputTechnology.Unknown;
                            // Bit 0x20 wins over 0x10 when both are set; with neither, the first
                            // slot is left free for the second rule.
                            if ((hotkeyflag & 0x00000020) != 0)
                                convertOTA = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            else if ((hotkeyflag & 0x00000010) != 0)
                                convertOTA = OutputTechnology.HDMI;

                            if (convertOTA != OutputTechnology.Unknown)
                            {
                                k = list.Values[0];
                                item[k].OutputConnectorAlias = convertOTA;
                                item[k].IsUseOutputConnectorAlias = true;
                                // j counts slots already used, so the second rule targets
                                // list.Values[1] only when the first rule fired, else
                                // list.Values[0]; with two paths and hotkeyflag 0x40, j stays 0
                                // and the lowest-TargetID path gets HDMI.
                                j = 1;
                            }

                            // Keeps list.Values[j] in range: one path with j = 1 skips the second
                            // rule.
                            if (list.Count >= (j + 1))
                            {
                                convertOTA = OutputTechnology.Unknown;
                                if ((hotkeyflag & 0x00000080) != 0)
                                    convertOTA = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                else if ((hotkeyflag & 0x00000040) != 0)
                                    convertOTA = OutputTechnology.HDMI;

                                if (convertOTA != OutputTechnology.Unknown)
                                {
                                    k = list.Values[j];
                                    item[k].OutputConnectorAlias = convertOTA;
                                    item[k].IsUseOutputConnectorAlias = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        private static GPUType targetGPU = GPUType.AMD;
        /// <summary>
        /// OS values combined as flags; with targetGPU and indexwa these are what IsTarget checks.
        /// </summary>
        private static OSType targetOS = OSType.Win7 | OSType.Vista;
        private static uint indexwa = 4;
    }
}

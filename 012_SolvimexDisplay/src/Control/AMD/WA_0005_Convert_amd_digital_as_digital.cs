/*
 * Gives up to two AMD display paths a DisplayPort or HDMI connector alias chosen from hotkey bits,
 * when IsTarget accepts this work-around. Available DisplayPort, DVI and HDMI paths are ranked by
 * TargetID. An array holds one chosen connector per ranked path, and a final loop writes each
 * non-Unknown entry to its path through item.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Control.AMD.ADL;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.AMD
{
    class WA_0005_Convert_amd_digital_as_digital : WorkAroundFramework
    {
        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                const uint targetFlagHotKey = (0x00000020 |
                    0x00000080 |
                    0x00000010 |
                    0x00000040);

                // Goes on if any of the four hotkey bits is set; which slot each bit feeds is
                // settled below.
                if ((hotkeyflag & targetFlagHotKey) != 0)
                {
                    int j;
                    int i;
                    SortedList<UInt32, int> list = new SortedList<UInt32, int>();
                    for (i = 0; i < item.Count; i++)
                    {
                        // Fields are read through Clone(), while the alias writes further down go
                        // through item[i] itself.
                        DisplayPathInfo path = item[i].Clone();

                        if (path.IsTargetAvailable == false)
                            continue;

                        switch (path.OutputConnector)
                        {
                            case OutputTechnology.DISPLAYPORT_EXTERNAL:
                            case OutputTechnology.DVI:
                            case OutputTechnology.HDMI:
                                // TargetID keys keep Values in ascending TargetID order, and Add
                                // throws on a repeated TargetID.
                                list.Add(path.TargetID, i);
                                break;
                        }
                    }

                    if (list.Count >= 1)
                    {
                        // One slot per qualifying path in ranked order; all start as Unknown, so
                        // unfilled slots are skipped when writing.
                        OutputTechnology[] convertOTAs = new OutputTechnology[list.Count];

                        for (i = 0; i < convertOTAs.Length; i++)
                            convertOTAs[i] = OutputTechnology.Unknown;

                        // Slot 0 comes from 0x10 (HDMI) before 0x20 (DisplayPort), and when either
                        // fills it, 0x80 or 0x40 decide slot 1; hotkeyflag 0x90 with two paths
                        // gives HDMI to the lowest TargetID and DisplayPort to the next.
                        if ((hotkeyflag & 0x00000010) != 0)
                        {
                            convertOTAs[0] = OutputTechnology.HDMI;
                            if (convertOTAs.Length > 1)
                            {
                                if ((hotkeyflag & 0x00000080) != 0)
                                    convertOTAs[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                else if ((hotkeyflag & 0x00000040) != 0)
                                    convertOTAs[1] = OutputTechnology.HDMI;
                            }
                        }
                        else if ((hotkeyflag & 0x00000020) != 0)
                        {
                            convertOTAs[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            if (convertOTAs.Length > 1)
                            {
                                if ((hotkeyflag & 0x00000080) != 0)
                                    convertOTAs[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                else if ((hotkeyflag & 0x00000040) != 0)
                                    convertOTAs[1] = OutputTechnology.HDMI;
                            }
                        }
                        else if ((hotkeyflag & 0x00000080) != 0)
                            convertOTAs[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                        else if ((hotkeyflag & 0x00000040) != 0)
                            convertOTAs[0] = OutputTechnology.HDMI;

                        // Only slots 0 and 1 can be filled; with neither 0x10 nor 0x20 set, the
                        // 0x80/0x40 choice lands in slot 0, so hotkeyflag 0x40 aliases the
                        // lowest-TargetID path as HDMI.
                        for (j = 0; j < convertOTAs.Length; j++)
                        {
                            if (convertOTAs[j] != OutputTechnology.Unknown)
                            {
                                // Maps slot j back to the path's index in item.
                                i = list.Values[j];
                                item[i].OutputConnectorAlias = convertOTAs[j];
                                item[i].IsUseOutputConnectorAlias = true;
                            }
                        }
                    }
                }
            }
        }

        private static GPUType targetGPU = GPUType.AMD;
        /// <summary>
        /// With targetGPU and indexwa, this is what IsTarget checks.
        /// </summary>
        private static OSType targetOS = OSType.XP;
        private static uint indexwa = 5;
    }
}

/*
 * Assigns a connector alias of DisplayPort or HDMI to up to two digital display paths, based on
 * bits in hotkeyflag. It runs only when IsTarget accepts this workaround for the caller's GPU
 * type, and only when capableflag carries the required bits. Available paths with a DVI-range or
 * external DisplayPort connector are collected in ascending TargetID order. The lowest target
 * takes the alias from the first hotkey pair, and the next target takes the alias from the second
 * pair.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;

namespace Solvimex.Display.Control.AMD
{
    class WA_0004_Convert_amd_digital_as_dpdvihdmi : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        /// <summary>
        /// These static settings, together with indexwa, are what IsTarget is asked about; nothing
        /// in this class reassigns them.
        /// </summary>
        static GPUType targetGPU = GPUType.AMD;
        static OSType targetOS = OSType.Win7 | OSType.Vista;
        static uint indexwa = 4u;

        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                // Both bit 32 and bit 16 of capableflag must be set, and then at least one of bit
                // 128 or bit 64; otherwise the item is left untouched.
                if ((capableflag & (32u | 16u)) == (32u | 16u))
                {
                    if ((capableflag & 128u) == 128u ||
                        (capableflag & 64u) == 64u)
                    {
                        // Maps TargetID to the path's position in item, so Values come out ordered
                        // by TargetID; Add throws if two available digital paths share a TargetID.
                        SortedList<uint, int> digitallist = new SortedList<uint, int>();

                        for (int i = 0; i < item.Count; i++)
                        {
                            DisplayPathInfo path = item[i];
                            if (path.IsTargetAvailable == true)
                            {
                                OutputTechnology technorogy = path.OutputConnector;
                                // This relies on the enum's declared order: anything from DVI up
                                // to DVI_D counts as digital, plus external DisplayPort.
                                if (technorogy >= OutputTechnology.DVI &&
                                    (technorogy <= OutputTechnology.DVI_D || technorogy == OutputTechnology.DISPLAYPORT_EXTERNAL))
                                {
                                    digitallist.Add(path.TargetID, i);
                                }
                            }
                        }

                        // With no digital path, nothing is changed.
                        if (digitallist.Count >= 1)
                        {
                            int index = 0;
                            // First pair: bit 32 is checked before bit 16, so when both are set
                            // the lowest target gets DisplayPort; index moves to 1 so the second
                            // pair goes to the next target.
                            if ((hotkeyflag & 32u) == 32u)
                            {
                                OutputTechnology technorogy = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                int internal_index = digitallist.Values[0];
                                DisplayPathInfo path = item[internal_index];
                                path.OutputConnectorAlias = technorogy;
                                path.IsUseOutputConnectorAlias = true;
                                // The edited path only takes effect once it is written back at its
                                // original position.
                                item.SetAt(internal_index, path);
                                index = 1;
                            }
                            else if ((hotkeyflag & 16u) == 16u)
                            {
                                OutputTechnology technorogy = OutputTechnology.HDMI;
                                int internal_index = digitallist.Values[0];
                                DisplayPathInfo path = item[internal_index];
                                path.OutputConnectorAlias = technorogy;
                                path.IsUseOutputConnectorAlias = true;
                                item.SetAt(internal_index, path);
                                index = 1;
                            }

                            // Example: digital TargetIDs 3 and 7 with hotkeyflag 32|64 give target
                            // 3 DisplayPort and target 7 HDMI; with only 64 set, index stays 0 and
                            // target 3 gets HDMI.
                            if (digitallist.Count >= (index + 1))
                            {
                                // Bit 128 wins over bit 64 when both are set.
                                if ((hotkeyflag & 128u) == 128u)
                                {
                                    OutputTechnology technorogy = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                    int internal_index = digitallist.Values[index];
                                    DisplayPathInfo path = item[internal_index];
                                    path.OutputConnectorAlias = technorogy;
                                    path.IsUseOutputConnectorAlias = true;
                                    item.SetAt(internal_index, path);
                                }
                                else if ((hotkeyflag & 64u) == 64u)
                                {
                                    OutputTechnology technorogy = OutputTechnology.HDMI;
                                    int internal_index = digitallist.Values[index];
                                    DisplayPathInfo path = item[internal_index];
                                    path.OutputConnectorAlias = technorogy;
                                    path.IsUseOutputConnectorAlias = true;
                                    item.SetAt(internal_index, path);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

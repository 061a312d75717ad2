/*
 * Gives up to two digital display paths a DisplayPort or HDMI connector alias, chosen from four
 * hotkeyflag bits. It runs only when IsTarget accepts this workaround for the caller's GPU type.
 * capableflag is not consulted. Available DVI-range and external DisplayPort paths are gathered in
 * ascending TargetID order, and an alias is planned per slot in an array. Slots that end up with
 * an alias are then written back to item.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Type;

namespace Solvimex.Display.Control.AMD
{
    class WA_0005_Convert_amd_digital_as_digital : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        static GPUType targetGPU = GPUType.AMD;
        static OSType targetOS = OSType.XP;
        static uint indexwa = 5u;

        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                // At least one of bits 32, 128, 16 or 64 must be set before any path is examined.
                if ((hotkeyflag & 32u) == 32u ||
                    (hotkeyflag & 128u) == 128u ||
                    (hotkeyflag & 16u) == 16u ||
                    (hotkeyflag & 64u) == 64u)
                {
                    // Values are positions in item, ordered by TargetID; a duplicate TargetID
                    // among available digital paths makes Add throw.
                    SortedList<uint, int> digitallist = new SortedList<uint, int>();

                    for (int i = 0; i < item.Count; i++)
                    {
                        DisplayPathInfo path = item[i];
                        if (path.IsTargetAvailable == true)
                        {
                            OutputTechnology technorogy = path.OutputConnector;
                            if (technorogy >= OutputTechnology.DVI &&
                                (technorogy <= OutputTechnology.DVI_D || technorogy == OutputTechnology.DISPLAYPORT_EXTERNAL))
                            {
                                digitallist.Add(path.TargetID, i);
                            }
                        }
                    }

                    if (digitallist.Count >= 1)
                    {
                        // Slot i corresponds to digitallist.Values[i]; Unknown marks a slot that
                        // keeps its current connector.
                        OutputTechnology[] technorogy = new OutputTechnology[digitallist.Count];
                        for (int i = 0; i < technorogy.Length; i++)
                        {
                            technorogy[i] = OutputTechnology.Unknown;
                        }

                        // Bit 16 is tested before bit 32, so when both are set the lowest target
                        // becomes HDMI.
                        if ((hotkeyflag & 16u) == 16u)
                        {
                            technorogy[0] = OutputTechnology.HDMI;
                            // The second slot exists only with two or more digital paths; with one
                            // path, bits 128 and 64 are ignored in this branch.
                            if (technorogy.Length > 1)
                            {
                                // For the second slot, bit 128 (DisplayPort) wins over bit 64
                                // (HDMI).
                                if ((hotkeyflag & 128u) == 128u)
                                {
                                    technorogy[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                }
                                else if ((hotkeyflag & 64u) == 64u)
                                {
                                    technorogy[1] = OutputTechnology.HDMI;
                                }
                            }
                        }
                        else if ((hotkeyflag & 32u) == 32u)
                        {
                            technorogy[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            if (technorogy.Length > 1)
                            {
                                if ((hotkeyflag & 128u) == 128u)
                                {
                                    technorogy[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                }
                                else if ((hotkeyflag & 64u) == 64u)
                                {
                                    technorogy[1] = OutputTechnology.HDMI;
                                }
                            }
                        }
                        else if ((hotkeyflag & 128u) == 128u)
                        {
                            technorogy[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                        }
                        else if ((hotkeyflag & 64u) == 64u)
                        {
                            technorogy[0] = OutputTechnology.HDMI;
                        }

                        // Example: three digital paths and hotkeyflag 32|64 give slots
                        // [DisplayPort, HDMI, Unknown], so only the two lowest TargetIDs are
                        // updated.
                        for (int i = 0; i < technorogy.Length; i++)
                        {
                            if (technorogy[i] != OutputTechnology.Unknown)
                            {
                                int internal_index = digitallist.Values[i];
                                DisplayPathInfo path = item[internal_index];
                                path.OutputConnectorAlias = technorogy[i];
                                path.IsUseOutputConnectorAlias = true;
                                // The modified path must be stored back with SetAt for the alias
                                // to reach item.
                                item.SetAt(internal_index, path);
                            }
                        }
                    }
                }
            }
        }
    }
}

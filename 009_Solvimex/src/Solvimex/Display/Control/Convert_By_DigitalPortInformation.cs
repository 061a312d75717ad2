/*
 * Reassigns output-connector aliases on the targets of a DisplayItem from the connected digital
 * port groups, as a workaround applied only when the inherited IsTarget check accepts the GPU.
 * Converter is the entry point: it picks a mapping by GPU flags, then for any Intel flag runs
 * FixContradictionConnector over the aliases just written. Every helper changes the shared item's
 * targets in place. Groups are read in ascending key order because a SortedDictionary enumerates
 * its keys sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control
{
    class Convert_By_DigitalPortInformation : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        /// <summary>
        /// These three values are passed unchanged to IsTarget together with the caller's GPU
        /// flags, and decide whether Converter does anything.
        /// </summary>
        private static OSType targetOS = OSType.Win7;
        private static GPUType targetGPU = GPUType.nVIDIA | GPUType.Intel | GPUType.AMD;
        private static uint indexwa = 0;

        /// <summary>
        /// Collects the connector type of each connected group in key order, then hands those types
        /// out in that order to available targets whose connector is DVI, HDMI or external
        /// DisplayPort. Example: connected groups HDMI (key 1) and DisplayPort (key 3), and
        /// available targets DVI, HD15, DVI. The list is [HDMI, DP], so target 0 gets HDMI, target
        /// 1 is skipped and target 2 gets DP.
        /// </summary>
        private static void ConverterForSortedItem(ref DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups)
        {
            int targetIndex;
            int index;
            List<OutputTechnology> lst = new List<OutputTechnology>();
            foreach (int key in groups.Keys)
            {
                if (groups[key].IsConnected)
                {
                    lst.Add(groups[key].OutputConnector);
                }
            }

            // With no connected group nothing is touched, so any aliases already on the targets
            // stay as they were.
            if (lst.Count > 0)
            {
                targetIndex = 0;
                for (index = 0; index < item.Count; index++)
                {
                    if (item[index].IsTargetAvailable)
                    {
                        switch (item[index].OutputConnector)
                        {
                            case OutputTechnology.DVI:
                            case OutputTechnology.HDMI:
                            case OutputTechnology.DISPLAYPORT_EXTERNAL:
                                // Surplus targets get no alias, and surplus groups are never used.
                                if (targetIndex < lst.Count)
                                {
                                    item[index].IsUseOutputConnectorAlias = true; ;
                                    item[index].OutputConnectorAlias = lst[targetIndex];
                                    targetIndex++;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by connector family instead of by position. Available DVI and HDMI targets form
        /// one queue and external DisplayPort targets another. A connected DVI or HDMI group takes
        /// the next DVI/HDMI target, while a DisplayPort or HD15 group takes the next DisplayPort
        /// target. Groups with any other connector are ignored.
        /// </summary>
        private static void ConverterForSortedItemNVIDIA(ref DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups)
        {
            List<int> lstDisPort = new List<int>();
            List<int> lstDVI = new List<int>();

            for (int index = 0; index < item.Count; index++)
            {
                if (item[index].IsTargetAvailable)
                {
                    switch (item[index].OutputConnector)
                    {
                        case OutputTechnology.DVI:
                        case OutputTechnology.HDMI:
                            lstDVI.Add(index);
                            break;
                        case OutputTechnology.DISPLAYPORT_EXTERNAL:
                            lstDisPort.Add(index);
                            break;
                    }
                }
            }

            foreach (int key in groups.Keys)
            {
                if (groups[key].IsConnected)
                {
                    switch (groups[key].OutputConnector)
                    {
                        case OutputTechnology.DVI:
                            if (lstDVI.Count > 0)
                            {
                                item[lstDVI[0]].IsUseOutputConnectorAlias = true;
                                item[lstDVI[0]].OutputConnectorAlias = groups[key].OutputConnector;
                                // Removing the head makes each target receive at most one alias,
                                // given out in ascending target index.
                                lstDVI.RemoveAt(0);
                            }
                            break;
                        case OutputTechnology.DISPLAYPORT_EXTERNAL:
                            if (lstDisPort.Count > 0)
                            {
                                item[lstDisPort[0]].IsUseOutputConnectorAlias = true;
                                item[lstDisPort[0]].OutputConnectorAlias = groups[key].OutputConnector;
                                lstDisPort.RemoveAt(0);
                            }
                            break;
                        case OutputTechnology.HD15:
                            if (lstDisPort.Count > 0)
                            {
                                item[lstDisPort[0]].IsUseOutputConnectorAlias = true;
                                item[lstDisPort[0]].OutputConnectorAlias = groups[key].OutputConnector;
                                lstDisPort.RemoveAt(0);
                            }
                            break;
                        case OutputTechnology.HDMI:
                            if (lstDVI.Count > 0)
                            {
                                item[lstDVI[0]].IsUseOutputConnectorAlias = true;
                                item[lstDVI[0]].OutputConnectorAlias = groups[key].OutputConnector;
                                lstDVI.RemoveAt(0);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves DVI/HDMI aliases off DisplayPort targets onto DVI/HDMI targets that carry a
        /// DisplayPort alias. Example: target 0 is DP with alias HDMI and target 1 is DVI with
        /// alias DP. The first pass stores HDMI and clears target 0's flag, and the second pass
        /// gives target 1 the alias HDMI.
        /// </summary>
        private static  void FixContradictionConnector(ref DisplayItem item)
        {
            int index;
            List<OutputTechnology> lst = new List<OutputTechnology>();

            for (index = 0; index < item.Count; index++)
            {
                if (item[index].IsUseOutputConnectorAlias)
                {
                    if (item[index].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
                    {
                        switch (item[index].OutputConnectorAlias)
                        {
                            case OutputTechnology.DVI:
                            case OutputTechnology.HDMI:
                                lst.Add( item[index].OutputConnectorAlias);
                                item[index].IsUseOutputConnectorAlias = false;
                                // The alias is reset to the target's own connector along with
                                // clearing the flag.
                                item[index].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                break;
                        }
                    }
                }
            }


            // This pass runs only after the first has gathered every stripped alias. A stripped
            // alias with no matching target here is dropped, and targets left over once the list
            // is empty keep their DisplayPort alias.
            for (index = 0; index < item.Count; index++)
            {
                if (item[index].IsUseOutputConnectorAlias)
                {
                    OutputTechnology Con=item[index].OutputConnector;

                    switch (Con)
                    {
                        case OutputTechnology.DVI:
                        case OutputTechnology.HDMI:
                            if (item[index].OutputConnectorAlias == OutputTechnology.DISPLAYPORT_EXTERNAL)
                            {
                                if (lst.Count > 0)
                                {
                                    item[index].OutputConnectorAlias = lst[0];
                                    lst.RemoveAt(0);
                                }
                            }
                            break;
                    }
                }
            }
        }

        public static void Converter(GPUType gputype, ref DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups)
        {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                // The combined Intel+nVIDIA test must come first, because the nVIDIA-only test
                // below would also match a mixed system and pick the type-matched mapping.
                if ((gputype & (GPUType.Intel | GPUType.nVIDIA)) == (GPUType.Intel | GPUType.nVIDIA))
                {
                    ConverterForSortedItem(ref item, groups);
                }
                else if ((gputype & GPUType.nVIDIA) == GPUType.nVIDIA)
                {
                    ConverterForSortedItemNVIDIA(ref item, groups);
                }
                else
                {
                    ConverterForSortedItem(ref item, groups);
                }

                // This check is separate from the branch above, so a mixed Intel+nVIDIA system
                // gets both the ordered mapping and the fix-up.
                if ((gputype & GPUType.Intel) == GPUType.Intel)
                {
                    FixContradictionConnector(ref item);
                }
            }
        }
    }
}

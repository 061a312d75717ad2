/*
 * Rewrites the output connector aliases of the display targets in a DisplayItem using per-port
 * group information from a SortedDictionary, so that each available digital target reports the
 * connector of its matching connected port. Converter is the public entry point. Once the
 * inherited IsTarget check passes, it picks one of two matching passes by GPU flags, and when the
 * Intel flag is set it runs a correction pass afterwards. Matching is positional: connected groups
 * are taken in ascending key order and items in index order. All changes are made in place on the
 * item passed by ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control
{
    class Convert_By_DigitalPortInformation : WorkAroundFramework
    {
        /// <summary>
        /// These three static values are the arguments handed to the inherited IsTarget check in
        /// Converter, and targetGPU combines all three vendor flags.
        /// </summary>
        static GPUType targetGPU = GPUType.AMD | GPUType.nVIDIA | GPUType.Intel;
        static OSType targetOS = OSType.Win7;
        static uint indexwa = 0;

        /// <summary>
        /// Assigns the connectors of connected groups, in ascending key order, to the available
        /// DVI, HDMI and external DisplayPort items in index order, ignoring each item's own type.
        /// Example: connected groups HDMI (key 1) and DP (key 3) with items DVI, HD15, DP give item
        /// 0 alias HDMI and item 2 alias DP, and the HD15 item is skipped.
        /// </summary>
        static private void ConverterForSortedItem(ref DisplayItem item, SortedDictionary<int,DigitalDisplayGroupInfo> groups)
        {
            //List作成
            List<OutputTechnology> groupslist = new List<OutputTechnology>();
            foreach (int key in groups.Keys)
            {
                if (groups[key].IsConnected)
                {
                    groupslist.Add(groups[key].OutputConnector);
                }
            }

            //OutputConnectorを頭から当てはめていく
            if (groupslist.Count > 0)
            {
                int keyindex = 0;
                // keyindex advances only on an assignment, so once the list is used up the
                // remaining items keep whatever alias state they already had.
                for (int i = 0; i < item.Count; i++)
                {
                    if (item[i].IsTargetAvailable)
                    {

                        switch (item[i].OutputConnector)
                        {
                            case OutputTechnology.DVI:
                            case OutputTechnology.HDMI:
                            case OutputTechnology.DISPLAYPORT_EXTERNAL:
                                if (keyindex < groupslist.Count)
                                {
                                    item[i].IsUseOutputConnectorAlias = true;
                                    item[i].OutputConnectorAlias = groupslist[keyindex];
                                    keyindex++;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by connector family. DVI and HDMI groups go to the next available DVI or HDMI
        /// item, while HD15 and external DisplayPort groups go to the next external DisplayPort
        /// item. Each queue is consumed front first, so items are filled in index order.
        /// </summary>
        static private void ConverterForSortedItemNVIDIA(ref DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups)
        {
            //DVIとHDMI をリストAへ突っ込む。DPをリストBへ突っ込む
            List<int> ListforDVII = new List<int>();
            List<int> ListforDP = new List<int>();
            for (int itemindex = 0; itemindex < item.Count; itemindex++)
            {
                if (item[itemindex].IsTargetAvailable == false) continue;

                switch (item[itemindex].OutputConnector)
                {
                    case OutputTechnology.DVI:
                    case OutputTechnology.HDMI:
                        ListforDVII.Add(itemindex);
                        break;
                    case OutputTechnology.DISPLAYPORT_EXTERNAL:
                        ListforDP.Add(itemindex);
                        break;
                }
            }

            //どの方がどれと接続しているか。
            foreach (int key in groups.Keys)
            {
                // A connected group whose queue is already empty has no effect.
                if (groups[key].IsConnected == false) continue;

                switch (groups[key].OutputConnector)
                {
                    case OutputTechnology.DVI:
                    case OutputTechnology.HDMI:
                        if (ListforDVII.Count > 0)
                        {
                            item[ListforDVII[0]].IsUseOutputConnectorAlias = true;
                            item[ListforDVII[0]].OutputConnectorAlias = groups[key].OutputConnector;
                            ListforDVII.RemoveAt(0);
                        }
                        break;
                    case OutputTechnology.HD15:
                    case OutputTechnology.DISPLAYPORT_EXTERNAL:
                        if (ListforDP.Count > 0)
                        {
                            item[ListforDP[0]].IsUseOutputConnectorAlias = true;
                            item[ListforDP[0]].OutputConnectorAlias = groups[key].OutputConnector;
                            ListforDP.RemoveAt(0);
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Undoes crossed assignments. An external DisplayPort item aliased to DVI or HDMI loses
        /// its alias (the flag is cleared and the alias reset to DisplayPort), and each freed
        /// connector goes, in collection order, to a DVI or HDMI item aliased to DisplayPort.
        /// Example: item 0 DP aliased HDMI and item 1 HDMI aliased DP end with item 0 unaliased and
        /// item 1 aliased HDMI.
        /// </summary>
        static private void FixContradictionConnector(ref DisplayItem item)
        {
            List<OutputTechnology> SpareOutputConnector = new List<OutputTechnology>();

            //DPの主⇔副が矛盾しているようだったら直しておく
            for (int i = 0; i < item.Count; i++)
            {
                if (item[i].IsUseOutputConnectorAlias && item[i].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
                {
                    switch (item[i].OutputConnectorAlias)
                    {
                        case OutputTechnology.DVI:
                        case OutputTechnology.HDMI:
                            SpareOutputConnector.Add(item[i].OutputConnectorAlias);
                            item[i].IsUseOutputConnectorAlias = false;
                            item[i].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            break;
                    }
                }
            }
            // This pass must follow the first so that the spare list is complete, and any spares
            // left over are discarded.
            for (int i = 0; i < item.Count; i++)
            {
                if (item[i].IsUseOutputConnectorAlias)
                {
                    OutputTechnology main = item[i].OutputConnector;
                    switch (main)
                    {
                        case OutputTechnology.DVI:
                        case OutputTechnology.HDMI:
                            if (item[i].OutputConnectorAlias == OutputTechnology.DISPLAYPORT_EXTERNAL && SpareOutputConnector.Count > 0)
                            {
                                item[i].OutputConnectorAlias = SpareOutputConnector[0];
                                SpareOutputConnector.RemoveAt(0);
                            }
                            break;
                    }
                }
            }
        }

        // エントリとして呼ばれるメソッド。GPU出力結果を修正する。
        static public void Converter(GPUType gputype, ref DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups)
        {
            if (Convert_By_DigitalPortInformation.IsTarget(Convert_By_DigitalPortInformation.targetOS, targetGPU, indexwa, gputype))
            {
                // When both the nVIDIA and Intel flags are set, the plain positional pass is used,
                // not the NVIDIA one.
                if((gputype & (GPUType.nVIDIA|GPUType.Intel)) == (GPUType.nVIDIA|GPUType.Intel))
                {
                    ConverterForSortedItem(ref item, groups);
                }
                else if ((gputype & (GPUType.nVIDIA)) == (GPUType.nVIDIA))
                {
                    ConverterForSortedItemNVIDIA(ref item, groups);
                }
                else
                {
                    ConverterForSortedItem(ref item, groups);
                }

                // The correction runs after whichever pass was chosen.
                if ((gputype & (GPUType.Intel)) == (GPUType.Intel))
                {
                    FixContradictionConnector(ref item);
                }
            }
        }


    }
}

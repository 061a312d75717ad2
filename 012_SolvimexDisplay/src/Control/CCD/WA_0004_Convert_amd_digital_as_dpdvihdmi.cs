/*
 * Applies a connector-alias workaround when IsTarget accepts the AMD and Win7 selectors and the
 * capability flags include both DVI and DisplayPort plus either HDMI_DISPLAYPORT or HDMI2K.
 * Converter collects the available DVI, HDMI and external DP paths on adapters whose device path
 * starts with a fixed prefix and orders them by TargetID. It then hands out aliases from the
 * smallest TargetID upward: first for the DP or HDMI hotkey, then for the HDMIDP or HDMI2K hotkey.
 * OutputConnectorAlias and IsUseOutputConnectorAlias are always set together.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD {
    class WA_0004_Convert_amd_digital_as_dpdvihdmi : WorkAroundFramework {
        private static GPUType targetGPU = GPUType.AMD;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 4;
        /// <summary>
        /// dvi,displayport搭載AMD機種はOKボタンによるdisplayportとdviの切り替えが行えないため、
        /// HOMEボタンでdp/dvi、PAUSEボタンでhdmi/dpを切り替えることにする。
        /// </summary>
        /// <param name="gputype"></param>
        /// <param name="item"></param>
        /// <param name="capableflag"></param>
        /// <param name="hotkeyflag"></param>
        public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag) {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype)) {
                if (((capableflag & (uint)CapableFlag.DVI) == (uint)CapableFlag.DVI) && ((capableflag & (uint)CapableFlag.DISPLAYPORT) == (uint)CapableFlag.DISPLAYPORT)) 
                {
                    if (((capableflag & (uint)CapableFlag.HDMI_DISPLAYPORT) == (uint)CapableFlag.HDMI_DISPLAYPORT) || ((capableflag & (uint)CapableFlag.HDMI2K) == (uint)CapableFlag.HDMI2K)) 
                    {
                        int i = 0;
                        SortedList<uint, int> tblIdx = new SortedList<uint, int>(); // 物理IDとitemを格納するテーブル(キー：物理ID、値：itemのインデックス)
                        for (i = 0; i < item.Count; i++) 
                        {
                            DataType.DisplayPathInfo info = item[i];
                            if (info.IsTargetAvailable) {
                                if (info.AdapterDevicePath.StartsWith("PCI#VEN_1002")) {
                                    switch (info.OutputConnector) {
                                        case OutputTechnology.DVI:
                                        case OutputTechnology.HDMI:
                                        case OutputTechnology.DISPLAYPORT_EXTERNAL:
                                            {
                                                // SortedList.Add throws ArgumentException if two
                                                // qualifying paths share a TargetID. Converter does
                                                // not catch it, so the exception reaches the caller.
                                                tblIdx.Add(info.TargetID, i); 
                                                break;
                                            }
                                        default: { break; }
                                    }
                                }
                            }
                        }

                        if (tblIdx.Count >= 1)
                        {
                            int idx;
                            int tbl_idx;
                            // 優先度:小さい物理ID
                            tbl_idx = 0;
                            // 第2優先度はHDMI
                            if ((hotkeyflag & (uint)HotkeyType.DP) == (uint)HotkeyType.DP)
                            {
                                // DP takes precedence over HDMI for the smallest TargetID.
                                // Whichever of the two is set moves the next assignment to sorted
                                // index 1.
                                idx = tblIdx.Values[0];
                                item[idx].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                item[idx].IsUseOutputConnectorAlias = true;
                                tbl_idx = 1;
                            }
                            else if((hotkeyflag & (uint)HotkeyType.HDMI) == (uint)HotkeyType.HDMI)
                            {
                                idx = tblIdx.Values[0];
                                item[idx].OutputConnectorAlias = OutputTechnology.HDMI;
                                item[idx].IsUseOutputConnectorAlias = true;
                                tbl_idx = 1;
                            }
                            
                            // This checks that a path exists at tbl_idx. With a single path
                            // already given DP or HDMI (tbl_idx 1), nothing more happens.
                            if (tblIdx.Count >= tbl_idx + 1)
                            {
                                OutputTechnology connectorAlias;
                                if ((hotkeyflag & (uint)HotkeyType.HDMIDP) == (uint)HotkeyType.HDMIDP)
                                {
                                    connectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                }
                                else if ((hotkeyflag & (uint)HotkeyType.HDMI2K) == (uint)HotkeyType.HDMI2K)
                                {
                                    connectorAlias = OutputTechnology.HDMI;
                                }
                                else
                                {
                                    // When neither HDMIDP nor HDMI2K is requested, only the first
                                    // assignment, if any, remains.
                                    return;
                                }

                                // Example: TargetIDs 0x100 at item 2 and 0x300 at item 0, with DP
                                // and HDMI2K set. Item 2 gets DP above, then item 0 gets HDMI
                                // here. With neither DP nor HDMI set, tbl_idx stays 0 and the
                                // smallest TargetID receives this alias instead.
                                idx = tblIdx.Values[tbl_idx];
                                item[idx].OutputConnectorAlias = connectorAlias; // HDMI＆DP同時表示対応モデルの場合は、HDMI or DPに繰上げ設定を行う
                                item[idx].IsUseOutputConnectorAlias = true;
                            }
                        }
                    }
                }
                
            }
        }
    }
}

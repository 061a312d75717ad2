/*
 * Aliases digital outputs as DP or DVI when IsTarget accepts the Intel selector with Win7, Vista
 * or XP and the capability flags include DVI and DVI_DISPLAYPORT. Converter collects available
 * DVI, HDMI and external DP paths keyed by TargetID. It plans an alias per sorted position from
 * the DP and HDMIDVI hotkey bits and writes the planned aliases back. HDMI is never assigned as an
 * alias here.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel {
	class WA_0008_Convert_intel_digital_as_dpdvi : WorkAroundFramework {
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7|OSType.Vista|OSType.XP;
		private static uint indexwa = 8;
        /// <summary>
        /// KB96機種のDVIもしくはDP搭載機に対して、デジタルコネクタの識別は行えるが、コネクタの入れ替わりが生じる。
        /// そのため、物理IDの順にホットキーの設定に応じたコネクタを割り当てる。
		/// </summary>
		/// <param name="gputype"></param>
		/// <param name="item"></param>
		/// <param name="capableflag"></param>
		/// <param name="hotkeyflag"></param>
		public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if( IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                if ((capableflag & (uint)CapableFlag.DVI) == (uint)CapableFlag.DVI) {
                    if ((capableflag & (uint)CapableFlag.DVI_DISPLAYPORT) == (uint)CapableFlag.DVI_DISPLAYPORT) {
                        int i = 0;
                        int idx = 0;
                        int tbl_idx = 0;
                        SortedList<uint, int> target_table = new SortedList<uint, int>(); // 物理IDとitemのインデックスを格納するテーブル(key:物理ID,value:itemのインデックス)

                        // デジタルポートの検索＆格納
                        for (i = 0; i < item.Count; i++) {
                            OutputTechnology lc_output = OutputTechnology.Unknown;
                            DataType.DisplayPathInfo info = item[i];

                            // Unavailable paths are skipped before the connector test.
                            if (info.IsTargetAvailable) {
                                lc_output = info.OutputConnector;
                            } else {
                                continue;
                            }

                            switch (lc_output) {
                                case OutputTechnology.DVI:
                                case OutputTechnology.HDMI:
                                case OutputTechnology.DISPLAYPORT_EXTERNAL: {
                                        // A duplicate TargetID among qualifying paths makes Add
                                        // throw, and the exception is not caught here.
                                        target_table.Add(info.TargetID, i); // 物理IDとitemのインデックスを格納
                                        break;
                                    }
                                default: { break; }
                            }
                        }

                        if (target_table.Count >= 1) {
                            // Positions follow ascending TargetID, and Unknown means leave the
                            // item as it is. With neither DP nor HDMIDVI set, nothing changes.
                            OutputTechnology[] displayconnector = new OutputTechnology[target_table.Count];
                            for (tbl_idx = 0; tbl_idx < displayconnector.Length; tbl_idx++) {
                                displayconnector[tbl_idx] = OutputTechnology.Unknown;
                            }
                            uint btnhome = hotkeyflag & (uint)HotkeyType.DP;


                            // DP alone makes only the smallest TargetID DP; the other paths stay
                            // unchanged.
                            if (btnhome == (uint)HotkeyType.DP) {
                                displayconnector[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            }

                            // HDMIDVI with DP gives DP to the smallest TargetID and DVI to the
                            // next; HDMIDVI without DP gives DVI to the smallest. Example: paths
                            // 0x100 (item 1) and 0x200 (item 0) with DP and HDMIDVI set make item
                            // 1 DP and item 0 DVI.
                            if ((hotkeyflag & (uint)HotkeyType.HDMIDVI) == (uint)HotkeyType.HDMIDVI) {
                                if (btnhome == (uint)HotkeyType.DP) {
                                    displayconnector[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                    if (displayconnector.Length > 1) {
                                        displayconnector[1] = OutputTechnology.DVI;
                                    }
                                } else {
                                    // DPを受け付けない場合はDVIのみ
                                    displayconnector[0] = OutputTechnology.DVI;
                                }
                            }

                            // デジタルコネクタのアイテムコネクタ変更
                            for (idx = 0; idx < displayconnector.Length; idx++) {
                                if (displayconnector[idx] != OutputTechnology.Unknown) {
                                    // Values[idx] converts the sorted position back to the item's
                                    // index in the list.
                                    int dpidx = target_table.Values[idx];
                                    item[dpidx].OutputConnectorAlias = displayconnector[idx];
                                    item[dpidx].IsUseOutputConnectorAlias = true;
                                }
                            }
                        }
                    }
                }

            }
        } // method
    }
}

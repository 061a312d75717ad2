/*
 * Uses the same two-step alias scheme as the AMD variant for the Intel and Win7 selectors, but
 * walks the sorted TargetIDs from the largest down. Converter gathers available DVI, HDMI and
 * external DP paths on adapters whose device path starts with a fixed prefix, keyed by TargetID.
 * If the DP or HDMI hotkey is set, the largest TargetID gets that alias. The next one down then
 * gets DP or HDMI depending on whether HDMIDP or HDMI2K is set.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD {
	class WA_0004_Convert_intel_digital_as_dpdvihdmi : WorkAroundFramework {
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 4u;
        /// <summary>
		/// kb96機種のHDMI and DP搭載機に対して、デジタルコネクタの識別は行えるが、コネクタの入れ替わりが生じる。
		/// コネクタデータが取得できつつも、IDが入れ替わっている。そのため、HDMIとDPの識別はキー番号の一番大きいもので判定を入れ替える。
        /// AMDの場合と同じく、HOMEボタンとPAUSEボタンによる２択にする。
		/// </summary>
		/// <param name="gputype"></param>
		/// <param name="item"></param>
		/// <param name="capableflag"></param>
		/// <param name="hotkeyflag"></param>
		public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if( IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                if ((capableflag & (uint)CapableFlag.DVI) == (uint)CapableFlag.DVI && (capableflag & (uint)CapableFlag.DISPLAYPORT) == (uint)CapableFlag.DISPLAYPORT) {
                    if ((capableflag & (uint)CapableFlag.HDMI_DISPLAYPORT) == (uint)CapableFlag.HDMI_DISPLAYPORT || (capableflag & (uint)CapableFlag.HDMI2K) == (uint)CapableFlag.HDMI2K)
                    {
                        int i = 0;
                        SortedList<uint, int> target_table = new SortedList<uint, int>(); // 物理IDとitemのインデックスを格納するテーブル(key:物理ID,value:itemのインデックス)
                        // デジタルポートの検索＆格納
                        for (i = 0; i < item.Count; i++) {
                            DataType.DisplayPathInfo info = item[i];
                            if( info.IsTargetAvailable ) {
                                if( info.AdapterDevicePath.StartsWith( @"PCI#VEN_8086" ) ) {
                                    switch( info.OutputConnector ) {
                                        case OutputTechnology.DVI:
                                        case OutputTechnology.HDMI:
                                        case OutputTechnology.DISPLAYPORT_EXTERNAL:
                                            {
                                                // A duplicate TargetID among qualifying paths makes
                                                // Add throw ArgumentException. It is not caught in
                                                // this method.
                                                target_table.Add( info.TargetID, i ); // 物理IDとitemのインデックスを格納
                                                break;
                                            }
                                        default: { break; }
                                    }
                                }
                            }
                        }

						if (target_table.Count >= 1) {
                            int idx;
                            // 優先度:大きい物理ID
                            int tbl_idx = target_table.Count - 1;
                            // tbl_idx starts at Count - 1, the largest TargetID. Each assignment
                            // moves it one position down.
                            if ((hotkeyflag & (uint)HotkeyType.DP) == (uint)HotkeyType.DP)
                            {
                                idx = target_table.Values[tbl_idx];
                                item[idx].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                item[idx].IsUseOutputConnectorAlias = true;
                                tbl_idx--;
                            }
                            else if ((hotkeyflag & (uint)HotkeyType.HDMI) == (uint)HotkeyType.HDMI)
                            {
                                idx = target_table.Values[tbl_idx];
                                item[idx].OutputConnectorAlias = OutputTechnology.HDMI;
                                item[idx].IsUseOutputConnectorAlias = true;
                                tbl_idx--;
                            }

                            // A tbl_idx below zero means the only path was already used, for
                            // example one path with DP set.
                            if (tbl_idx >= 0)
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

                                // Example: TargetIDs 0x100 (item 0) and 0x200 (item 1), with HDMI
                                // and HDMIDP set. Item 1 gets HDMI, tbl_idx drops to 0, and item 0
                                // gets DP here.
                                idx = target_table.Values[tbl_idx];
                                item[idx].OutputConnectorAlias = connectorAlias;
                                item[idx].IsUseOutputConnectorAlias = true;
                            }
                        }
                    }
                   
                }
            }
		} // method
    }
    
}

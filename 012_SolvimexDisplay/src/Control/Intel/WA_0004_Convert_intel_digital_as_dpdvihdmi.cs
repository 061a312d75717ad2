/*
 * Assigns connector aliases to the digital outputs when IsTarget accepts the Intel selector with
 * Win7, Vista or XP, and the capability flags include DVI and DisplayPort plus HDMI_DISPLAYPORT or
 * HDMI2K. Converter collects available DVI, HDMI and external DP paths keyed by TargetID. From the
 * DP, HDMI, HDMIDP and HDMI2K hotkey bits it plans one connector per sorted position, where
 * Unknown means leave the item as it is. It then writes the planned aliases back to the matching
 * items. For some Module1.bcm and Module1.bcl values it also reverses the DP/HDMI order or
 * exchanges TargetIDs 0x100 and 0x200.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel {
	class WA_0004_Convert_intel_digital_as_dpdvihdmi : WorkAroundFramework {
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7|OSType.Vista|OSType.XP;
        private static uint indexwa = 4u;
        /// <summary>
		/// HDMIとDPを搭載した機種で、デジタルコネクタを物理IDの順に並べ、ホットキーの設定に応じたコネクタを割り当てる。
		/// </summary>
		/// <param name="gputype"></param>
		/// <param name="item"></param>
		/// <param name="capableflag"></param>
		/// <param name="hotkeyflag"></param>
		public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            // This is set only in the DP-plus-HDMIDP branch for certain Module1 values. It makes
            // the final loop exchange TargetIDs 0x100 and 0x200 on the aliased items.
            bool isKb36HDMIOnly = false;
            if( IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                if ((capableflag & (uint)CapableFlag.DVI) == (uint)CapableFlag.DVI && (capableflag & (uint)CapableFlag.DISPLAYPORT) == (uint)CapableFlag.DISPLAYPORT) {
                    if ((capableflag & (uint)CapableFlag.HDMI_DISPLAYPORT) == (uint)CapableFlag.HDMI_DISPLAYPORT || (capableflag & (uint)CapableFlag.HDMI2K) == (uint)CapableFlag.HDMI2K)
                    {
                        int i = 0;
                        SortedList<uint, int> target_table = new SortedList<uint, int>(); // 物理IDとitemのインデックスを格納するテーブル(key:物理ID,value:itemのインデックス)
                        // デジタルポートの検索＆格納
                        for (i = 0; i < item.Count; i++) {
                            DataType.DisplayPathInfo info = item[i].Clone();
                            if( info.IsTargetAvailable ) {
                                switch( info.OutputConnector ) {
                                    case OutputTechnology.DVI:
                                    case OutputTechnology.HDMI:
                                    case OutputTechnology.DISPLAYPORT_EXTERNAL:
                                        {
                                            // No device path prefix is checked here, so every
                                            // adapter's digital paths qualify. A duplicate
                                            // TargetID makes Add throw, and the exception is not
                                            // caught.
                                            target_table.Add( info.TargetID, i ); // 物理IDとitemのインデックスを格納
                                            break;
                                        }
                                    default: { break; }
                                }
                            }
                        }

						if (target_table.Count >= 1) {
                            // displayconnector[k] holds the alias planned for the k-th smallest
                            // TargetID.
                            OutputTechnology[] displayconnector=new OutputTechnology[target_table.Count];
                            for( int tbl_idx = 0; tbl_idx < displayconnector.Length; tbl_idx++ ) {
                                displayconnector[tbl_idx] = OutputTechnology.Unknown;
                            }
                            // 受け付ける機能の確認
                            uint btnhome = hotkeyflag & (uint)HotkeyType.DP; // HOMEで DP を受け付ける
                            uint btnpause = hotkeyflag & (uint)HotkeyType.HDMI; // PAUSE で HDMI を 受け付ける
                            // First rule: when DP and HDMIDP are both requested, every digital
                            // path is sent to DP.
                            if (btnhome == (uint)HotkeyType.DP && (hotkeyflag & (uint)HotkeyType.HDMIDP) == (uint)HotkeyType.HDMIDP)
                            {
                                // DPのみ
                                for (int tbl_idx = 0; tbl_idx < displayconnector.Length; tbl_idx++ )
                                {
                                    displayconnector[tbl_idx] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                }
                                // When this matches, isKb36HDMIOnly is set, so the TargetID
                                // exchange below applies to the DP-aliased paths.
                                if (Module1.bcm == 7 && (Module1.bcl == 5 || Module1.bcl == 3))
                                {
                                    isKb36HDMIOnly = true;
                                }
                            }
                            else if (btnpause == (uint)HotkeyType.HDMI && (hotkeyflag & (uint)HotkeyType.HDMI2K) == (uint)HotkeyType.HDMI2K)
                            {
                                // HDMIのみ
                                for (int tbl_idx = 0; tbl_idx < displayconnector.Length; tbl_idx++)
                                {
                                    // Second rule, checked only when the first fails: when HDMI
                                    // and HDMI2K are both requested, every digital path is sent to
                                    // HDMI.
                                    displayconnector[tbl_idx] = OutputTechnology.HDMI;
                                }
                            }
                            else if (btnhome == (uint)HotkeyType.DP && (hotkeyflag & (uint)HotkeyType.HDMI2K) == (uint)HotkeyType.HDMI2K 
                                || btnpause == (uint)HotkeyType.HDMI && (hotkeyflag & (uint)HotkeyType.HDMIDP) == (uint)HotkeyType.HDMIDP)
                            {
                                // Mixed requests (DP with HDMI2K, or HDMI with HDMIDP) split the
                                // two smallest TargetIDs between DP and HDMI. Paths beyond the
                                // second stay Unknown and unchanged.
                                bool isSwapModel = false;
                                if( (hotkeyflag & (uint)HotkeyType.HDMI2K)== (uint)HotkeyType.HDMI2K && btnhome==(uint)HotkeyType.DP )
                                {
                                    // The HDMI-first order applies only for DP with HDMI2K,
                                    // Module1.bcm 3 or 5, and Module1.bcl 3 or 5. Example: bcm 5
                                    // with bcl 3 puts HDMI on the smallest TargetID and DP on the
                                    // next one.
                                    if( Module1.bcm == 3 && ( Module1.bcl == 5 || Module1.bcl == 3 ) ||
                                        Module1.bcm == 5 && ( Module1.bcl == 5 || Module1.bcl == 3 ) )
                                    {
                                        isSwapModel = true;
                                    }
                                }
                                if( isSwapModel ) {
                                    if( displayconnector.Length > 1 ) {
                                        displayconnector[1] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                    }
                                    displayconnector[0] = OutputTechnology.HDMI;
                                } else {
                                    displayconnector[0] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                    if( displayconnector.Length > 1 ) {
                                        displayconnector[1] = OutputTechnology.HDMI;
                                    }
                                }
                            }
                            else
                            {
                                // 機能ごとで、配列に値をいれる
                                if ((btnpause == (uint)HotkeyType.HDMI || ((hotkeyflag & (uint)HotkeyType.HDMI2K) == (uint)HotkeyType.HDMI2K)) &&
                                    ((btnhome != (uint)HotkeyType.DP) && ((hotkeyflag & (uint)HotkeyType.HDMIDP) != (uint)HotkeyType.HDMIDP)))
                                {
                                    // Here HDMI or HDMI2K is requested and neither DP nor HDMIDP
                                    // is, so every path becomes HDMI.
                                    for (int tllIdx = 0; tllIdx < displayconnector.Length; tllIdx++)
                                    {
                                        displayconnector[tllIdx] = OutputTechnology.HDMI;
                                    }
                                }
                                else if ((btnhome == (uint)HotkeyType.DP || ((hotkeyflag & (uint)HotkeyType.HDMIDP) == (uint)HotkeyType.HDMIDP)))
                                {
                                    // Here any DP request with no HDMI request makes every path
                                    // DP. Combinations no rule covers, such as DP and HDMI without
                                    // HDMIDP or HDMI2K, plan nothing, and no item changes.
                                    if (btnpause != (uint)HotkeyType.HDMI && (hotkeyflag & (uint)HotkeyType.HDMI2K) != (uint)HotkeyType.HDMI2K)
                                    {
                                        for (int tbl_idx = 0; tbl_idx < displayconnector.Length; tbl_idx++)
                                        {
                                            displayconnector[tbl_idx] = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                        }
                                    }
                                }
                            }

                            // デジタルコネクタのアイテムコネクタ変更
                            for (int idx = 0; idx < displayconnector.Length; idx++)
                            {
                                if (displayconnector[idx] != OutputTechnology.Unknown)
                                {
                                    // Values[idx] maps the sorted position back to the item's
                                    // index in the list.
                                    int dpidx = target_table.Values[idx];
                                    item[dpidx].OutputConnectorAlias = displayconnector[idx];
                                    item[dpidx].IsUseOutputConnectorAlias = true;

                                    if (isKb36HDMIOnly) // kb36 str
                                    { 
                                        // The table positions were fixed above, so exchanging
                                        // TargetIDs does not disturb this loop. Example: paths
                                        // 0x100 and 0x200, both aliased DP, end up holding each
                                        // other's TargetID.
                                        if (item[dpidx].TargetID == 0x100) // HDMI
                                        {
                                            item[dpidx].TargetID = 0x200;
                                        }
                                        else if (item[dpidx].TargetID == 0x200) // DP
                                        {
                                            item[dpidx].TargetID = 0x100;
                                        }
                                    } // kb36 end;
                                }
                            }
                        }
                    }
                   
                }
            }
		} // method
    }
    
}

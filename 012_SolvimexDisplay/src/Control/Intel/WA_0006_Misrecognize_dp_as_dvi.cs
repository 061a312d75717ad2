/*
 * Relabels one DVI path as external DisplayPort when IsTarget accepts the Intel selector with
 * Win7, Vista or XP, DP output is requested, fewer DP paths exist than the hotkey flags predict,
 * and more DVI paths exist than allowed. Converter derives both limits from the hotkey bits,
 * tallies available DVI and DP paths, and aliases the DVI path with the smallest TargetID.
 */
using System.Collections.Generic;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel {
	class WA_0006_Misrecognize_dp_as_dvi : WorkAroundFramework {
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7|OSType.Vista|OSType.XP;
		private static uint indexwa = 6;

        /// <summary>
		/// 一部のモデルのDP付きICHモデルではdpのIdentifyが起動(一部は終了時)によってしか起きないため。
        /// 起動時~終了時の間は、DPにはDVIと認識されてしまう。
        /// そのため、切換先がDPの場合は、DVIと認識されているdpコネクタを再認識させる
		/// </summary>
		/// <param name="gputype"></param>
		/// <param name="item"></param>
		/// <param name="capableflag"></param>
		/// <param name="hotkeyflag"></param>
		public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if( IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                int i;
                int maxcount = 0;
                int dvimaxcount = 0;

                // maxcount, the expected number of DP paths, is 1 for DP plus 1 for HDMIDP.
                // dvimaxcount, the number of DVI paths allowed, is 1 when HDMIDVI is set and 0
                // otherwise.
                if( ( hotkeyflag & (uint)HotkeyType.DP ) == (uint)HotkeyType.DP ) {
                    maxcount = 1;
                }
                if ((hotkeyflag & (uint)HotkeyType.HDMIDP) == (uint)HotkeyType.HDMIDP)
                {
                    maxcount++;
                }
                if ((hotkeyflag & (uint)HotkeyType.HDMIDVI) == (uint)HotkeyType.HDMIDVI)
                {
                    dvimaxcount = 1;
                }

                if( maxcount > 0 ) {
                    int dpcount = 0;
                    SortedList<uint, int> dvitbl = new SortedList<uint, int>();
                    for( i = 0; i < item.Count; i++ ) {
                        DataType.DisplayPathInfo info = item[i];
                        if( info.IsTargetAvailable ) {
                            switch( info.OutputConnector ) {
                                case OutputTechnology.DVI: {
                                        // Duplicate TargetIDs among available DVI paths make Add
                                        // throw, and the exception is not caught here.
                                        dvitbl.Add( info.TargetID, i );
                                        break;
                                    }
                                case OutputTechnology.DISPLAYPORT_EXTERNAL: {
                                        dpcount++;
                                        break;
                                    }
                                default: {
                                        break;
                                    }
                            }
                        }
                    }

                    // Example: DP and HDMIDVI set (maxcount 1, dvimaxcount 1), available DVI paths
                    // at 0x300 and 0x100, and no DP path. The path at 0x100 becomes DP. At most
                    // one path is changed per call.
                    if (dvitbl.Count > dvimaxcount && dpcount < maxcount) {
                        if( dvitbl.Count > 0 ) {
                            i = dvitbl.Values[0];
                            item[i].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            item[i].IsUseOutputConnectorAlias = true;
                        }
                    }
                }
            }
        }
	}
}

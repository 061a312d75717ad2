/*
 * Relabels DVI paths as HDMI when IsTarget accepts the Intel selector with Win7, Vista or XP, the
 * hotkey flags ask for HDMI, and the count of HDMI paths differs from what those flags predict.
 * Converter counts DVI and HDMI connectors across all paths and, if needed, aliases every DVI path
 * as HDMI.
 */
using System;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.Intel {
	class WA_0005_Misrecognize_hdmi_as_dvi : WorkAroundFramework {
		private static GPUType targetGPU = GPUType.Intel;
		private static OSType targetOS = OSType.Win7|OSType.Vista|OSType.XP;
		private static uint indexwa = 5;

        /// <summary>
        /// 一部のモデルのHDMI2Kで一定条件がそろうと、HDMIでの使用時になんらかの一時的なもの
        /// (原因不明、ダイナミックにDVIと認識されてしまう)ため、ここで補正をいれる。
        /// </summary>
        /// <param name="gputype"></param>
        /// <param name="item"></param>
        /// <param name="capableflag"></param>
        /// <param name="hotkeyflag"></param>
        public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag) {
            if( IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                int i;
                int maxcount = 0;

                // maxcount is the expected number of HDMI paths: 1 for HDMI plus 1 for HDMI2K, so
                // 0 to 2. With 0, nothing happens.
                if( (hotkeyflag & (uint)HotkeyType.HDMI) == (uint)HotkeyType.HDMI ) {
                    maxcount = 1;
                }
                if ((hotkeyflag & (uint)HotkeyType.HDMI2K) == (uint)HotkeyType.HDMI2K) {
                    maxcount++;
                }

                if( maxcount > 0 ) {
                    int dviCount = 0;
                    int HdmiCount = 0;

                    // Availability is not tested here, so unavailable paths are counted too.
                    foreach (DataType.DisplayPathInfo info in item) {
                        switch( info.OutputConnector ) {
                            case OutputTechnology.DVI: {
                                    dviCount++;
                                    break;
                                }
                            case OutputTechnology.HDMI: {
                                    HdmiCount++;
                                    break;
                                }
                            default: {
                                    break;
                                }
                        }
                    }

                    // With no DVI path the loop has nothing to change, so in effect the trigger is
                    // a DVI path plus an HDMI count other than maxcount. Example: HDMI and HDMI2K
                    // set (maxcount 2) with one HDMI and one DVI path aliases the DVI path as
                    // HDMI, while two HDMI paths would leave it alone.
                    if( dviCount <= 0 || HdmiCount != maxcount ) {
                        for (i = 0; i < item.Count; i++) {
                            if (item[i].OutputConnector == OutputTechnology.DVI) {
                                item[i].OutputConnectorAlias = OutputTechnology.HDMI;
                                item[i].IsUseOutputConnectorAlias = true;
                            }
                        }
                    }
                }
            }
        }
    }
}

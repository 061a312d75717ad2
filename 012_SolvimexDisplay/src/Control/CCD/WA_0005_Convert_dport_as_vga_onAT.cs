/*
 * Relabels one external DisplayPort path as HD15 when IsTarget accepts the Intel and Win7
 * selectors, the path's adapter device path matches a fixed pattern, and the number built from it
 * appears in a fixed table. Converter scans the paths in order and skips unavailable and non-DP
 * ones. It combines the pattern's two captured groups into one 32-bit value and stops at the first
 * path whose value is in the table. Any exception is swallowed, leaving whatever was already set.
 */
using System;
using Solvimex.Display.WorkAround;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Solvimex.Display.Control.CCD
{
    class WA_0005_Convert_dport_as_vga_onAT : Solvimex.Display.WorkAround.WorkAroundFramework
    {
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 5;

        /// <summary>
        /// IntelのGPUかつWindows7の場合、一部モデルでは、DPをHD15に変更する。
        /// </summary>
        /// <param name="gputype">GPUタイプ</param>
        /// <param name="item">DisplayItem</param>
        /// <param name="capableflag">CapableFlag</param>
        /// <param name="hotkeyflag">HotkeyType</param>
        public static void Converter(GPUType gputype, ref Solvimex.Display.DataType.DisplayItem item, uint capableflag, uint hotkeyflag) {
            Regex regex = null;
            uint[] convertdevicearray = null;
            int i;
            Match m = null;
            string vendorId = null;
            string deviceId = null;
            uint[] narraytmp = null;
            DataType.DisplayPathInfo info = null;
            uint tallyid = 0;
            uint[] conversiontbl = null;
            
            if ( IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                try {
                    // Group 1 is the four hex digits after DEV_, and group 2 is the first four hex
                    // digits after SUBSYS_. The match also requires the literal text that follows
                    // them.
                    regex = new Regex( @"PCI#VEN_8086&DEV_([0-9A-Fa-f]{4})&SUBSYS_([0-9A-Fa-f]{4})1179&" );
                    conversiontbl = new uint[] { 0x0A060006, 0x0A160006, 0x0A260006, 0x0A0E0006, 0x0A1E0006, 0x01560008, 0x01660008, 0x01060018, 0x01160018, 0x01260018 };
                    convertdevicearray = conversiontbl;

                    for( i = 0; i < item.Count; i++ ) {
                        info = item[i];

                        if (!info.IsTargetAvailable ){
                            continue;
                        }

                        if( info.OutputConnector != OutputTechnology.DISPLAYPORT_EXTERNAL ) {
                            continue;
                        }

                        // 対象デバイスかどうかの判定
                        m = regex.Match( info.AdapterDevicePath );
                        if( m.Success && m.Groups.Count > 2 ) {
                            vendorId = m.Groups[1].Value;
                            deviceId = m.Groups[2].Value;

                            if( vendorId != null && deviceId != null && !string.IsNullOrEmpty( vendorId ) && !string.IsNullOrEmpty( deviceId ) )
                            {
                                // vendorId holds the DEV_ digits and fills the upper 16 bits;
                                // deviceId holds the SUBSYS_ digits and fills the lower 16.
                                // Example: DEV_1234 and SUBSYS_ABCD give 0x1234ABCD. Each group is
                                // exactly four hex digits, so the result fits in a uint.
                                tallyid = uint.Parse( vendorId, System.Globalization.NumberStyles.HexNumber ) << 16;
                                tallyid = tallyid | uint.Parse( deviceId, System.Globalization.NumberStyles.HexNumber );
                                bool b_flag = false;

                                // デバイスID判定
                                narraytmp = convertdevicearray;
                                // This is a linear search of the table. A miss moves on to the
                                // next path.
                                for( int ddx = 0; ddx < narraytmp.Length; ddx++ ) {
                                    if( narraytmp[ddx] == tallyid ) {
                                        b_flag = true;
                                        break;
                                    }
                                }
                                if( !b_flag ) {
                                    continue;
                                }

                                item[i].OutputConnectorAlias = OutputTechnology.HD15;
                                item[i].IsUseOutputConnectorAlias = true;


                                // Only the first matching path is relabeled. Any later DP paths
                                // keep their reported connector.
                                break; // once
                            }
                        }
                    } // for statement
                } catch( Exception ) {
                }
            } // target GPU only
            
        }
    }
}

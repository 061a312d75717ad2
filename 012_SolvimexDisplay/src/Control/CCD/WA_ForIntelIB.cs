/*
 * Caps the count of monitors allowed for multi-monitor output on some systems selected through
 * IsTarget with Intel and Win7. GetSupportedMultiMonitorCount returns basecount unchanged unless
 * it exceeds 2 and fewer than two available external DP paths exist. On the first such call it
 * checks whether the first matching internal panel's device number is one of two listed values. If
 * it is, it asks DisplayDeviceIntel whether that panel uses eDP and caps the result at 2 when it
 * does not. The outcome is cached in static fields, so later calls skip the detection.
 */
using System;
using System.Text.RegularExpressions;
using Solvimex.Display.WorkAround;
using Solvimex.Display.Control.Intel;

namespace Solvimex.Display.Control.CCD {
    class WA_ForIntelIB : Solvimex.Display.WorkAround.WorkAroundFramework {
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 6;
        /// <summary>
        /// These three statics persist for the life of the process. Detection runs once and later
        /// calls reuse its result, unless the eDP query threw.
        /// </summary>
        private static bool isFirstCall = true; // 1度でも呼ばれたらfalseに
        private static bool isTarget = false;   // Target検出したらtrue
        private static bool isLCDeDP = true;    // 内蔵LCDがeDPで接続されている
        /// <summary>
        /// Intel製CPUであること
        /// （一部機種）DP コネクタを複数搭載しているので、
        /// LCDのeDP以外に外部のDPが使用されている場合は無制限で外部に出力を認めるようにする。
        /// </summary>
        /// <param name="gputype">GPUタイプ</param>
        /// <param name="item">DisplayItem</param>
        /// <param name="basecount">２</param>
        /// <returns></returns>
        public static int GetSupportedMultiMonitorCount(GPUType gputype, DataType.DisplayItem item, int basecount) {
            // #PCI#VEN_8086&DEV_0166
            // #PCI#VEN_8086&DEV_015A
            int i;
            int dpcount = 0;
            string devicePath = null;
            Match m = null;
            DataType.DisplayPathInfo info = null;
            uint[] conversiontbl = { 0x156, 0x166 };
            uint[] convertdevicearray = null;
            int j;
            uint[] narrayused = null;
            Regex regex = null;


            if ( !IsTarget( targetOS, targetGPU, indexwa, gputype ) ) {
                return basecount;
            }

            // Counts of 2 or less are never changed.
            if( basecount <= 2 ) {
                return basecount;
            }

            dpcount = 0;
            for( i = 0; i < item.Count; i++ ) {
                if( item[i].IsTargetAvailable && item[i].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL ) {
                    dpcount++;
                }
            }
            // Two or more available external DP paths leave basecount as it is. This check comes
            // before the cache, so it is re-evaluated on every call.
            if( dpcount >= 2 ) {
                return basecount;
            }

            // On the cached path, only a detected target whose panel is not eDP caps the count at
            // 2.
            if( !isFirstCall ) {
                if( isTarget ) {
                    if( isLCDeDP ) {
                        // 有効なLCD-eDP構成だとわかっているので、basecountはそのまま
                    } else {
                        // eDP使っていないので、basecountは、2
                        basecount = 2;
                    }
                }

                return basecount;
            }
            // This is cleared before detection so that a non-target result is remembered as well.
            // Only a failing eDP query sets it back to true.
            isFirstCall = false;

            try {
                regex = new Regex(@"PCI#VEN_8086&DEV_([0-9A-Fa-f]{4})");
                convertdevicearray = conversiontbl;
                for (i = 0; i < item.Count; i++) {
                    info = item[i];
                    if (!info.IsTargetAvailable) {
                        continue;
                    }

                    // Only available internal paths are examined. The first one whose device path
                    // matches decides, because the loop breaks after parsing it even when its
                    // number is not in the list.
                    if( info.OutputConnector != OutputTechnology.INTERNAL ) {
                        continue;
                    }

                    // 対象デバイスかどうかの判定
                    m = regex.Match(info.AdapterDevicePath);
                    if (m.Success && m.Groups.Count > 1) {
                        devicePath = m.Groups[1].Value;
                        if (devicePath != null && !string.IsNullOrEmpty(devicePath)) {
                            uint deviceid = uint.Parse(devicePath, System.Globalization.NumberStyles.HexNumber);
                            narrayused = convertdevicearray;
                            for (j = 0; j < narrayused.Length; j++) {
                                if (narrayused[j] == deviceid) {
                                    isTarget = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

                // For a non-target, return now. Later calls return basecount through the cached
                // path.
                if (!isTarget) {
                    return basecount;
                }
            } catch (Exception) {
            }

            // This block is also reached when the detection above threw, because that exception is
            // swallowed.
            try {
                DisplayDeviceIntel disp = DisplayDeviceIntel.Instance;
                // A missing instance marks the system as not a target, so later calls never cap
                // the count.
                if (disp == null) {
                    isTarget = false;
                    return basecount;
                }

                isLCDeDP = disp.GetIsLCDeDP(); // たまに内蔵LCDにDVIを使っていたりする機種があるため

                if (!isLCDeDP) {
                    // basecount is above 2 here, so this sets it to 2. Example: basecount 3, one
                    // DP path and a non-eDP panel give 2 now and on every later call that gets
                    // past the DP check.
                    basecount = ((basecount <= 2) ? basecount : 2);
                }
            } catch (Exception) {
                // 失敗した場合は次回の呼び出しで再判定する
                isFirstCall = true;
            }

            return basecount;
        } // method

        
    }
} // name space

/*
 * Relabels an HDMI target as DVI for this workaround's OS and GPU target, acting only when
 * hotkeyflag has bit 0x8 set. It counts available DVI and HDMI paths. When there is no available
 * HDMI path, or the DVI count is not exactly one, it sets a DVI alias on the first available HDMI
 * path only. For example, two HDMI paths and no DVI path alias the first HDMI path, while one DVI
 * and one HDMI path leave the item unchanged.
 */
using System;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD {
    /// <summary>
    /// @brief WorkAround 0001 Misrecognize dvi as hdmi Class
    /// </summary>
    internal class WA_0001_Misrecognize_dvi_as_hdmi : WorkAroundFramework {
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 1;

        public static void Converter(GPUType gputype,
                                     ref DataType.DisplayItem item,
                                     uint capableflag,
                                     uint hotkeyflag) {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype)) {
                if ((hotkeyflag & 0x00000008) == 0x00000008) {
                    int hotkey = 1;
                    int countDVI   = 0;
                    int countHDMI  = 0;
                    foreach (DataType.DisplayPathInfo path in item) {
                        if (path.IsTargetAvailable) {
                            switch (path.OutputConnector) {
                                case OutputTechnology.DVI:
                                    countDVI++;
                                    break;
                                case OutputTechnology.HDMI:
                                    countHDMI++;
                                    break;
                            }
                        }
                    }
                    // With zero HDMI paths this condition holds, but the loop below finds nothing
                    // to alias, so the item stays as it is.
                    if (countHDMI <= 0 || countDVI != hotkey) {
                        for (int i = 0; i < item.Count; i++) {
                            if (item[i].IsTargetAvailable && item[i].OutputConnector == OutputTechnology.HDMI) {
                                item[i].OutputConnectorAlias = OutputTechnology.DVI;
                                item[i].IsUseOutputConnectorAlias = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Relabels DVI targets as HDMI for this workaround's target set, whose GPU mask combines nVIDIA
 * and Intel. The number of set bits among 0x10 and 0x40 in hotkeyflag gives the expected HDMI
 * count, from 0 to 2; with neither bit set nothing happens. When no available DVI path exists, or
 * the available HDMI count differs from that expected count, every available DVI path gets an HDMI
 * alias.
 */
using System;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD {
    /// <summary>
    /// @brief WorkAround 0001 Misrecognize hdmi as dvi Class
    /// </summary>
    internal class WA_0001_Misrecognize_hdmi_as_dvi : WorkAroundFramework {
        private static GPUType targetGPU = GPUType.nVIDIA | GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 1;

        public static void Converter(GPUType gputype,
                                     ref DataType.DisplayItem item,
                                     uint capableflag,
                                     uint hotkeyflag) {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype)) {
                // HotKey
                int ht = 0;
                if ((hotkeyflag & 0x00000010) == 0x00000010) ht++;
                if ((hotkeyflag & 0x00000040) == 0x00000040) ht++;
                if (ht > 0) {
                    int countDVI   = 0;
                    int countHDMI  = 0;
                    foreach (DataType.DisplayPathInfo path in item) {
                        if (!path.IsTargetAvailable) continue;
                        switch (path.OutputConnector) {
                            case OutputTechnology.DVI:
                                countDVI++;
                                break;
                            case OutputTechnology.HDMI:
                                countHDMI++;
                                break;
                        }
                    }
                    // For example, with both bits set and one HDMI and one DVI path, 1 differs
                    // from 2 and the DVI path is aliased; with one bit set, the same item is left
                    // alone. Unlike the DVI-as-HDMI workaround, the loop below does not stop at
                    // the first match.
                    if (countDVI <= 0 || countHDMI != ht) {
                        for (int i = 0; i < item.Count; i++) {
                            if (item[i].IsTargetAvailable && item[i].OutputConnector == OutputTechnology.DVI) {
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

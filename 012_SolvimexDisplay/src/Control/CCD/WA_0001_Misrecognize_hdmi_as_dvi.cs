using Solvimex.CommonUtil;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;
using System;
using System.Collections.Generic;

namespace Solvimex.Display.Control.CCD
{
    // class WA_0001_Misrecognize_hdmi_as_dvi.
    internal class WA_0001_Misrecognize_hdmi_as_dvi : WorkAroundFramework
    {
        // These field only available in this system
        // search targetOS for this system.
        private static GPUType targetGPU = GPUType.nVIDIA | GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 0x00000001;


        public static void Converter(GPUType gputype, ref DisplayItem item,
                                     uint capableflag, uint hotkeyflag)
        {
            if (WA_0001_Misrecognize_hdmi_as_dvi.IsTarget(targetOS, targetGPU, indexwa, gputype))
            {

                // [*** ALGRITHM ***]
                // HDMI Signal Hot Key is detected (checking hot key value)
                // Get target display item out of enumerattion flagTARGET (If I (HDMI) detected).
                // We know that the signal is output of HDMI.
                // The device is detected DVI.
                // And display resolution is not changed.
                // Display resolution is changed, the method "WA_0004..." is exexuted.
                //
                // We can prepare the above conditions.
                // The only one detected device is DVI.
                // If the device is HDMI, value 'enumerattion flagCLONE' = 2 is always on.

                // Change value of detected OutputTecnlogy DVI to HDMI
                // set IsUseOutputConnectorAlias = true.
                int result = 0;
                int det = 0;
                if ((hotkeyflag & (uint)PCDisplayHotKey.HDMI_HOTKEY) == (uint)PCDisplayHotKey.HDMI_HOTKEY)
                {
                    det = 1;
                }
                if ((hotkeyflag & (uint)PCDisplayHotKey.HDMI_TV_HOTKEY) == (uint)PCDisplayHotKey.HDMI_TV_HOTKEY)
                {
                    det++;
                }
                if (det > 0) // if HDMI hot-key is detected.  
                {
                    int targetnumDVI = 0;
                    int targetnumHDMI = 0;

                    // check detect target
                    using (IEnumerator<DisplayPathInfo> iefck = item.GetEnumerator())
                    {
                        while (iefck.MoveNext())
                        {
                            if (!iefck.Current.IsTargetAvailable)
                                continue;

                            switch (iefck.Current.OutputConnector)
                            {
                                case OutputTechnology.DVI:
                                    targetnumDVI++;
                                    break;
                                case OutputTechnology.HDMI:
                                    targetnumHDMI++;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    if ((targetnumDVI <= 0) ||
                        (targetnumHDMI != det))
                    {
                        for (result = 0; result < item.Count; result++)
                        {
                            if (item[result].IsTargetAvailable && item[result].OutputConnector == OutputTechnology.DVI)
                            {
                                item[result].OutputConnectorAlias = OutputTechnology.HDMI;
                                item[result].IsUseOutputConnectorAlias = true;
                            }
                        }
                    }
                } //  if (det > 0)

            } // if (IsTarget)
            return;
        } // method Converter
    } // class WA_0001_Misrecognize_hdmi_as_dvi
} // namespace

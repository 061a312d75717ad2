using Solvimex.CommonUtil;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;
using System;
using System.Collections.Generic;

namespace Solvimex.Display.Control.CCD
{
    // class WA_0001_Misrecognize_dvi_as_hdmi.
    internal class WA_0001_Misrecognize_dvi_as_hdmi:WorkAroundFramework
    
    {
        // These field only available in this system
        // search targetOS for this system.
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 0x00000001;

        public static void Converter(GPUType gputype, ref DisplayItem item,
                                     uint capableflag, uint hotkeyflag)
        {
            if (WA_0001_Misrecognize_dvi_as_hdmi.IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
            
            // [*** ALGRITHM ***]
            // DVI Signal Hot Key is detected (checking hot key value)
            // We know that the output signal is output of DIV (the opposite case is  "WA_0001_Misrecognize_hdmi_as_dvi").
            // The device is detected HDMI.
            //
            // We can prepare the above conditions.
            // The only one detected device is HDMI.

            if ((hotkeyflag & (uint)PCDisplayHotKey.DVI_HOTKEY) == ((uint)PCDisplayHotKey.DVI_HOTKEY)) // if DVI hot-key is detected.  
            {
                int result = 0;
                int targetnumDVI = 0;
                int targetnumHDMI = 0;
                DisplayPathInfo itembuf;
                int targetnumDVI_NO_ATTACHED = 1;

                // check detect target
                using (IEnumerator<DisplayPathInfo> iefck = item.GetEnumerator())
                {
                    while (iefck.MoveNext())
                    {
                        itembuf = iefck.Current;

                        if (!itembuf.IsTargetAvailable)
                            continue;
                            
                        switch (itembuf.OutputConnector)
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

                if ((targetnumHDMI <=0) || (targetnumDVI != targetnumDVI_NO_ATTACHED))
                {
                    int count = item.Count;
                    for (result = 0; result < count; result++)
                    {
                        if ((item[result].IsTargetAvailable == false) ||
                            	(item[result].OutputConnector != OutputTechnology.HDMI))
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if( result < count )
                    {
                        item[result].OutputConnectorAlias = OutputTechnology.DVI;
                        item[result].IsUseOutputConnectorAlias = true;
                    }
                }
            } // if DVI hot-key

            } // if (IsTarget)
            return;
        } // method Converter
    } // class WA_0001_Misrecognize_dvi_as_hdmi
} // namespace

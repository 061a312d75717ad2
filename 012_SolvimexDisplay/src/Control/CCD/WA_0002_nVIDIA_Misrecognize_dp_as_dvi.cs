/*
 * Relabels one display path as external DisplayPort when the DP hot-key bit is set and IsTarget
 * accepts the gating GPU, OS and index for the given GPU type. Converter makes two passes over the
 * item's available targets. The first pass notes whether any DisplayPort target exists and counts
 * DVI and HDMI targets along with the lowest TargetID of each kind. The second pass finds the
 * next-higher TargetID of each kind. If no DisplayPort target was found, the DVI and HDMI hot-key
 * bits choose one of those ids, and every path with that TargetID is aliased as
 * DISPLAYPORT_EXTERNAL in place.
 */
using Solvimex.CommonUtil;
using Solvimex.Display.DataType;
using Solvimex.Display.WorkAround;
using System;
using System.Collections.Generic;

namespace Solvimex.Display.Control.CCD
{
    // class WA_0002_nVIDIA_Misrecognize_dp_as_dvi.
    internal class WA_0002_nVIDIA_Misrecognize_dp_as_dvi: WorkAroundFramework
    
    {
        // These field only available in this system
        // search targetOS for this system.
        private static GPUType targetGPU = GPUType.nVIDIA;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 0x00000002;

        // The method "Conveter belows, nVIDIA provides as sample code.
        // ------- from nVIDIA sample code
        public static void Converter(GPUType gputype, ref DisplayItem item,
                                     uint capableflag, uint hotkeyflag)
        {
            if (WA_0002_nVIDIA_Misrecognize_dp_as_dvi.IsTarget(targetOS, targetGPU, indexwa, gputype))
            {

            // [*** ALGRITHM ***]
            // DSub device is attached or not*************************************
            //  NOT attached, perfrom hdmiHotKeyPressed similar "WA_0001_Misrecognize_hdmi_as_dvi" (See it).
            // The above algrithm is different from nV sample code.

            if ((hotkeyflag & (uint)PCDisplayHotKey.DP_HOTKEY) == (uint)PCDisplayHotKey.DP_HOTKEY)
            {
                // uint.MaxValue means "no TargetID chosen" for every id below; sourceAValue is
                // never changed, so choosing it leaves the item untouched.
                uint sourceAValue = uint.MaxValue;
                uint externalPortId = uint.MaxValue;
                uint m_externDVICount = 0;
                uint m_externDVIValue = uint.MaxValue;
                bool isDP = false;
                uint m_externHDMICount = 0;
                uint m_externHDMIValue = uint.MaxValue;

                bool isDISPLAYPORT_EMBEDDED = false;
                uint leftExternalDVIPortId = uint.MaxValue;
                uint leftExternalHDMIPortId = uint.MaxValue;
                  
                // nVIDIA code
                DisplayPathInfo itemp, j;

                // check DSub Attatched
                using (IEnumerator<DisplayPathInfo> i = item.GetEnumerator())
                {
                    while (i.MoveNext())
                    {
                        j = i.Current;

                        if (!j.IsTargetAvailable)
                            continue;

                        // Any available DisplayPort target, external or embedded, sets isDP, and
                        // that skips the whole selection below.
                        if ((j.OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL) ||
                            (j.OutputConnector == OutputTechnology.DISPLAYPORT_EMBEDDED))
                        {
                            isDP = true;
                        }
                        else if (j.OutputConnector == OutputTechnology.DVI)
                        {
                            m_externDVICount++;
                            // Keeps the lowest DVI TargetID; with DVI targets 5, 3 and 7 it ends
                            // at 3.
                            if (m_externDVIValue > j.TargetID)
                            {
                                m_externDVIValue = j.TargetID;
                            }
                        }else if (j.OutputConnector == OutputTechnology.HDMI)
                        {
                            m_externHDMICount++;
                            if (m_externHDMIValue > j.TargetID)
                            {
                                m_externHDMIValue = j.TargetID;
                            }
                        }
                    }
                }

                // This pass needs the minimums from the first pass. It keeps the smallest TargetID
                // strictly above the minimum, so DVI 5, 3, 7 gives leftExternalDVIPortId 5. With a
                // single id, or all ids equal, it stays uint.MaxValue.
                using (IEnumerator<DisplayPathInfo> i2 = item.GetEnumerator())
                {
                    while (i2.MoveNext())
                    {
                        itemp = i2.Current;

                        if (!itemp.IsTargetAvailable)
                            continue;

                        if (itemp.OutputConnector == OutputTechnology.DVI)
                        {
                            if (leftExternalDVIPortId > itemp.TargetID && m_externDVIValue < itemp.TargetID)
                            {
                                leftExternalDVIPortId = itemp.TargetID;
                            }
                        }else if (itemp.OutputConnector == OutputTechnology.HDMI)
                        {
                            if (leftExternalHDMIPortId > itemp.TargetID && m_externHDMIValue < itemp.TargetID)
                            {
                                leftExternalHDMIPortId = itemp.TargetID;
                            }
                        }
                    }
                }// end using (IEnumerator<DisplayPathInfo> i2 
                
                if (isDP == false)
                {
                    // With any DVI count other than one, the DVI hot-key bit picks the lowest DVI
                    // id when clear and the second-lowest when set; zero DVI targets yields
                    // uint.MaxValue either way.
                    if (m_externDVICount != 1)
                    {
                        if ((hotkeyflag & (uint)PCDisplayHotKey.DVI_HOTKEY) != (uint)PCDisplayHotKey.DVI_HOTKEY)
                        {
                            externalPortId = m_externDVIValue;
                        }
                        else
                        {
                            externalPortId = leftExternalDVIPortId;
                        }                            
                    }else if ((hotkeyflag & (uint)PCDisplayHotKey.DVI_HOTKEY) != (uint)PCDisplayHotKey.DVI_HOTKEY)
                    {
                        externalPortId = m_externDVIValue;
                    }else if (isDISPLAYPORT_EMBEDDED == false)
                    {
                        // Reached only with exactly one DVI target and the DVI hot-key bit set;
                        // isDISPLAYPORT_EMBEDDED stays false in this method, so the HDMI selection
                        // runs and mirrors the DVI rules with the HDMI hot-key bit.
                        if (m_externHDMICount != 1)
                        {
                            if ((hotkeyflag & (uint)PCDisplayHotKey.HDMI_HOTKEY) != (uint)PCDisplayHotKey.HDMI_HOTKEY)
                            {
                                externalPortId = m_externHDMIValue;
                            }
                            else
                            {
                                externalPortId = leftExternalHDMIPortId;
                            }
                        }else if ((hotkeyflag & (uint)PCDisplayHotKey.HDMI_HOTKEY) != (uint)PCDisplayHotKey.HDMI_HOTKEY)
                        {
                            externalPortId = m_externHDMIValue;
                        }
                        else
                        {
                            // One HDMI target with the HDMI hot-key bit set: the result is
                            // uint.MaxValue, so nothing is relabeled.
                            externalPortId = sourceAValue;
                        }
                    }
                }

                // Skips relabeling whenever no id was chosen, including every case where isDP is
                // true.
                if (externalPortId != uint.MaxValue)
                {
                    // Matches on TargetID alone, without the IsTargetAvailable check the scans
                    // use, so every path sharing that id gets the alias.
                    for (int i = 0; i < item.Count; i++)
                    {
                        if (item[i].TargetID == externalPortId)
                        {
                            // Sets the alias and its flag together; OutputConnector itself keeps
                            // the detected value.
                            item[i].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                            item[i].IsUseOutputConnectorAlias = true;
                        }
                    }
                }
            } // end if ((hotkeyflag & (uint)PCDisplayHotKey.DP_HOTKEY) == (uint)PCDisplayHotKey.DP_HOTKEY)

            }// end if IsTarget
            return;
        } // method Converter
    } // class WA_0002_nVIDIA_Misrecognize_dp_as_dvi
} // namespace

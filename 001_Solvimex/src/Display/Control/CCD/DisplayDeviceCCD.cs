/*
 * Adjusts the connector type reported for digital display paths by setting OutputConnectorAlias
 * and IsUseOutputConnectorAlias, leaving OutputConnector itself unchanged. Each workaround class
 * holds static target GPU, OS and index values. Where a class has a Converter, it first asks the
 * inherited IsTarget whether those values match gputype, then checks capableflag, then uses
 * hotkeyflag to choose which alias goes to which path. Candidate paths are gathered in a
 * SortedList keyed by TargetID, so TargetID order, not position in the DisplayItem, decides which
 * path gets the first and second alias. Each changed path is written back with SetAt.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Support;
using Solvimex.Display.Type;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD
{
    /// <summary>
    /// Declares only target fields for index 1, with a GPU mask that combines nVIDIA and Intel; no
    /// method in this class reads them.
    /// </summary>
    class WA_0001_Misrecognize_hdmi_as_dvi : WorkAroundFramework
    {
        // WorkAround Target
        private static GPUType targetGPU = GPUType.nVIDIA | GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 1;
    }
    /// <summary>
    /// Uses the same index 1 as the class above but targets Intel only, and likewise has no method.
    /// </summary>
    class WA_0001_Misrecognize_dvi_as_hdmi : WorkAroundFramework
    {
        // WorkAround Target
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 1;
    }
    /// <summary>
    /// Holds target fields for index 2 and nothing else.
    /// </summary>
    class WA_0002_nVIDIA_Misrecognize_dp_as_dvi : WorkAroundFramework
    {
        // WorkAround Target
        private static GPUType targetGPU = GPUType.nVIDIA;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 2;
    }
    /// <summary>
    /// Holds target fields for index 3 and nothing else.
    /// </summary>
    class WA_0003_Intel_Misrecognize_dp_as_dvi : WorkAroundFramework
    {
        // WorkAround Target
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 3;
    }
    /// <summary>
    /// Convert digital to dp/dvi/hdmi
    /// dvihdmidp | hdmidp | dvidp 
    /// </summary>
    class WA_0004_Convert_amd_digital_as_dpdvihdmi : WorkAroundFramework
    {
        // WorkAround Target
        private static GPUType targetGPU = GPUType.AMD;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 4;

        // dvihdmidp | hdmidp | dvidp
        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            // IsTarget, inherited from WorkAroundFramework, compares the static target fields with
            // gputype; on a mismatch the method returns and item is left untouched.
            if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                return;
            }

            // capa check
            if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT) != (uint)WorkAroundHotKeyFuncFlag.DISPORT)
            {
                return;
            }
            if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.HDMI) != (uint)WorkAroundHotKeyFuncFlag.HDMI)
            {
                return;
            }
            // The capability mask must contain both DISPORT and HDMI, plus at least one of
            // DISPORT2 or HDMI2; for example DISPORT|HDMI|HDMI2 passes, while DISPORT|HDMI alone
            // returns here.
            if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT2) != (uint)WorkAroundHotKeyFuncFlag.DISPORT2 && (capableflag & (uint)WorkAroundHotKeyFuncFlag.HDMI2) != (uint)WorkAroundHotKeyFuncFlag.HDMI2)
            {
                return;
            }

            // search dvi target
            int i = 0;
            // Keys are TargetID, so Values lists path indexes in ascending TargetID order; two
            // candidates with the same TargetID would make Add throw ArgumentException.
            SortedList<uint, int> dvitarget = new SortedList<uint, int>();

            for (i = 0; i < item.Count; i++)
            {
                // Unavailable targets and paths on other adapters never receive an alias.
                if (item[i].IsTargetAvailable == false)
                {
                    continue;
                }
                // only AMD adapter path
                if (!item[i].AdapterDevicePath.StartsWith("PCI#VEN_1002"))
                {
                    continue;
                }
                // Only paths already reported as DVI, HDMI or external DisplayPort become
                // candidates; every other connector type keeps its reported value.
                if (item[i].OutputConnector == OutputTechnology.DVI
                    || item[i].OutputConnector == OutputTechnology.HDMI
                    || item[i].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
                {
                    dvitarget.Add(item[i].TargetID, i);
                }
            }

            // With no candidates there is nothing to relabel.
            if (dvitarget.Count < 1)
            {
                return;
            }

            int setcount = 0;
            OutputTechnology setditem1 = OutputTechnology.Unknown;
            // The first alias follows hotkeyflag, with DISPORT taking priority over HDMI; when
            // neither is set, the first alias is skipped.
            if (((uint)WorkAroundHotKeyFuncFlag.DISPORT & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT)
            {
                // first target dp
                setditem1 = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if (((uint)WorkAroundHotKeyFuncFlag.HDMI & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.HDMI)
            {
                // first target hdmi
                setditem1 = OutputTechnology.HDMI;
            }

            if (setditem1 != OutputTechnology.Unknown)
            {
                // The candidate with the lowest TargetID receives the first alias, and setcount
                // records that one candidate has been used.
                int setitem1 = dvitarget.Values[0];
                DisplayPathInfo a = item[setitem1];
                a.OutputConnectorAlias = setditem1;
                a.IsUseOutputConnectorAlias = true;
                item.SetAt(setitem1, a);
                setcount = 1;
            }

            // setcount decides where the second alias lands: after a first alias it needs two
            // candidates and uses Values[1], and without one it uses Values[0]. Example: TargetID
            // 16 at index 2 and TargetID 32 at index 0, with hotkey DISPORT|HDMI2, give item[2] DP
            // and item[0] HDMI.
            if (dvitarget.Count >= setcount + 1)
            {
                OutputTechnology setditem2;
                if (((uint)WorkAroundHotKeyFuncFlag.DISPORT2 & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT2)
                {
                    // next target dp
                    setditem2 = OutputTechnology.DISPLAYPORT_EXTERNAL;
                }
                else if (((uint)WorkAroundHotKeyFuncFlag.HDMI2 & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.HDMI2)
                {
                    // next target hdmi
                    setditem2 = OutputTechnology.HDMI;
                }
                else
                {
                    // Without DISPORT2 or HDMI2 in hotkeyflag, the remaining candidates keep their
                    // reported type.
                    return;
                }

                int setitem2 = dvitarget.Values[setcount];

                DisplayPathInfo a = item[setitem2];
                a.OutputConnectorAlias = setditem2;
                a.IsUseOutputConnectorAlias = true;
                item.SetAt(setitem2, a);
            }
        }
    }
    //----------------------------------------------
    // Convert digital to dp/dvi/hdmi
    // For dp/dvi, dp/hdmi, dvi/dp
    //----------------------------------------------
    class WA_0004_Convert_intel_digital_as_dpdvihdmi : WorkAroundFramework
    {
        // WorkAround Target
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 4;

        public static void Converter(GPUType gputype, ref DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            // use only dvihdmidp | hdmidp | dvidp | dp
            if (!IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                return;
            }
            // capa check
            if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT) != (uint)WorkAroundHotKeyFuncFlag.DISPORT)
            {
                return;
            }
            if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.HDMI) != (uint)WorkAroundHotKeyFuncFlag.HDMI)
            {
                return;
            }
            if ((capableflag & (uint)WorkAroundHotKeyFuncFlag.DISPORT2) != (uint)WorkAroundHotKeyFuncFlag.DISPORT2
                && (capableflag & (uint)WorkAroundHotKeyFuncFlag.HDMI2) != (uint)WorkAroundHotKeyFuncFlag.HDMI2)
            {
                return;
            }

            // search dvi target
            SortedList<uint, int> dvitarget = new SortedList<uint, int>();

            // Candidate selection matches the AMD converter above except for the adapter path
            // prefix that is checked.
            for (int i = 0; i < item.Count; i++)
            {
                if (item[i].IsTargetAvailable == false)
                {
                    continue;
                }
                // only Intel adapter path
                if (!item[i].AdapterDevicePath.StartsWith("PCI#VEN_8086"))
                {
                    continue;
                }
                if (item[i].OutputConnector == OutputTechnology.DVI
                    || item[i].OutputConnector == OutputTechnology.HDMI
                    || item[i].OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
                {
                    dvitarget.Add(item[i].TargetID, i);
                }
            }

            if (dvitarget.Count < 1)
            {
                return;
            }

            int count;

            // Unlike the AMD converter, aliases are assigned from the highest TargetID downward:
            // setitemOffset starts at the last candidate and drops by one after a first alias is
            // set.
            int setitemOffset = dvitarget.Count - 1;
            OutputTechnology setditem1 = OutputTechnology.Unknown;
            if (((uint)WorkAroundHotKeyFuncFlag.DISPORT & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT)
            {
                // dp height
                setditem1 = OutputTechnology.DISPLAYPORT_EXTERNAL;
            }
            else if (((uint)WorkAroundHotKeyFuncFlag.HDMI & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.HDMI)
            {
                // hdmi height
                setditem1 = OutputTechnology.HDMI;
            }

            if (setditem1 != OutputTechnology.Unknown)
            {
                // Example: candidates with TargetIDs 4, 7 and 9 and hotkey DISPORT|DISPORT2 give
                // TargetID 9 DP, then setitemOffset 1 gives TargetID 7 DP, and TargetID 4 is left
                // unchanged.
                count = dvitarget.Values[setitemOffset];
                DisplayPathInfo a = item[count];
                a.OutputConnectorAlias = setditem1;
                a.IsUseOutputConnectorAlias = true;
                item.SetAt(count, a);
                --setitemOffset;
            }

            // With a single candidate that already took the first alias, setitemOffset is -1 and
            // no second alias is set; with no first alias, the highest candidate receives the
            // second one.
            if (setitemOffset >= 0)
            {
                OutputTechnology setditem2;
                if (((uint)WorkAroundHotKeyFuncFlag.DISPORT2 & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.DISPORT2)
                {
                    // dp height
                    setditem2 = OutputTechnology.DISPLAYPORT_EXTERNAL;
                }
                else if (((uint)WorkAroundHotKeyFuncFlag.HDMI2 & hotkeyflag) == (uint)WorkAroundHotKeyFuncFlag.HDMI2)
                {
                    // hdmi height
                    setditem2 = OutputTechnology.HDMI;
                }
                else
                {
                    // No second-alias flag means the remaining candidates keep their reported
                    // type.
                    return;
                }

                count = dvitarget.Values[setitemOffset];

                DisplayPathInfo a = item[count];
                a.OutputConnectorAlias = setditem2;
                a.IsUseOutputConnectorAlias = true;
                item.SetAt(count, a);
            }

        }
    }
}

/*
 * Relabels display paths when the hotkey flags ask for HDMI/DVI or DP output. It picks at most one
 * HDMI path to present as DVI and at most one DVI or HDMI path to present as DisplayPort, then
 * writes those choices into the paths' connector aliases. Converter makes one pass to find an HDMI
 * target, one pass to count available DVI and HDMI paths and note any real DP path, and a last
 * pass that applies the aliases by TargetID. Nothing changes unless IsTarget accepts the OS, GPU
 * type, workaround index and the passed gputype.
 */
using System;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control.CCD {
    class WA_0003_Intel_Misrecognize_dp_as_dvi : Solvimex.Display.WorkAround.WorkAroundFramework {
        /// <summary>
        /// These fixed selectors go to IsTarget together with the caller's gputype, and decide
        /// whether Converter changes anything at all.
        /// </summary>
        private static GPUType targetGPU = GPUType.Intel;
        private static OSType targetOS = OSType.Win7;
        private static uint indexwa = 3;

        /// <summary>
        /// IntelのGPUかつWindows7の場合は、DVI１ポート,DP1ポートで、物理IDを基準とし、ディスプレイ制御に切り替える。
        /// </summary>
        /// <param name="gputype">GPUタイプ</param>
        /// <param name="item">DisplayItem</param>
        /// <param name="capableflag">CapableFlag</param>
        /// <param name="hotkeyflag">HotkeyType</param>
        public static void Converter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
            if (IsTarget(targetOS, targetGPU, indexwa, gputype))
            {
                // hotkeytype keeps only the HDMIDVI bits. Comparing it with the whole HDMIDVI
                // value requires every one of those bits to be set, not just one of them.
                uint hotkeytype = hotkeyflag & (uint)HotkeyType.HDMIDVI;
                if (hotkeytype == (uint)HotkeyType.HDMIDVI || (hotkeyflag & (uint)HotkeyType.DP) == (uint)HotkeyType.DP)
                {
                    // UInt32.MaxValue marks "no target chosen". The final pass only runs when at
                    // least one of these two has moved off it.
                    uint hdmiTargetid = UInt32.MaxValue;
                    uint dpTargetid = UInt32.MaxValue;
                    OutputTechnology DVIpattern = OutputTechnology.Unknown;
                    // An HDMI path stands for DVI only when HDMIDVI is requested and HDMI itself
                    // is not. The first available HDMI path in list order wins, hence the break.
                    if (hotkeytype == (uint)HotkeyType.HDMIDVI && ((hotkeyflag & (uint)HotkeyType.HDMI) != (uint)HotkeyType.HDMI))
                    {
                        foreach (DataType.DisplayPathInfo info in item)
                        {
                            if (info.IsTargetAvailable && info.OutputConnector == OutputTechnology.HDMI)
                            {
                                // HDMIの場合は、DVI-HDMIで、コネクタを認識しているので、HDMIのTargetIDをそのまま採用
                                hdmiTargetid = info.TargetID;
                                break;
                            }
                        }
                    }

                    // When DP is requested, gather the counts and smallest TargetIDs of the
                    // available DVI and HDMI paths, and note whether any available path already
                    // reports external DisplayPort.
                    if ((hotkeyflag & (uint)HotkeyType.DP) == (uint)HotkeyType.DP)
                    {
                        bool isDP = false;
                        uint dviMintargetid = UInt32.MaxValue;
                        uint hdmiMintargetid = UInt32.MaxValue;
                        int dviNum = 0;
                        int hdmiNum = 0;
                        foreach (DataType.DisplayPathInfo info in item)
                        {
                            if (info.IsTargetAvailable && info.OutputConnector == OutputTechnology.DISPLAYPORT_EXTERNAL)
                            {
                                isDP = true;
                            }

                            if (info.IsTargetAvailable && info.OutputConnector == OutputTechnology.DVI)
                            {
                                dviNum++;
                                if (dviMintargetid > info.TargetID)
                                {
                                    dviMintargetid = info.TargetID;
                                }
                            }

                            if (info.IsTargetAvailable && info.OutputConnector == OutputTechnology.HDMI)
                            {
                                hdmiNum++;
                                if (hdmiMintargetid > info.TargetID)
                                {
                                    hdmiMintargetid = info.TargetID;
                                }
                            }
                        }
                        // DPポートがDVI.HDMI.DPのコネクタ情報で誤認識されている場合などを配慮し、DPがDISPLAY_PORT以外のコネクタだった場合、DPに認識されたコネクタを切り替えて、記録する。
                        if (!isDP)
                        {
                            // Which path becomes DP depends on how many DVI paths exist and
                            // whether HDMIDVI is also requested. Example: with DP only, one
                            // available DVI path at 0x200 and no DP path, the first branch is
                            // taken and 0x200 is aliased as DP in the final pass.
                            bool isHdmiDvi = (hotkeyflag & (uint)HotkeyType.HDMIDVI) == (uint)HotkeyType.HDMIDVI;
                            if (dviNum == 1 && !isHdmiDvi)
                            {
                                dpTargetid = dviMintargetid;
                            }
                            else if (dviNum != 1 && isHdmiDvi)
                            {
                                // Zero DVI paths leave dviMintargetid at UInt32.MaxValue, so
                                // nothing is aliased as DP. Two or more DVI paths give the
                                // smallest DVI TargetID.
                                dpTargetid = dviMintargetid;
                            }
                            else if (dviNum == 1 && hdmiTargetid != UInt32.MaxValue)
                            {
                                // hdmiTargetid is only set when HDMIDVI is requested and HDMI is
                                // not. This branch therefore covers one DVI path plus an HDMI path
                                // already taken to stand for DVI.
                                dpTargetid = dviMintargetid;
                            }
                            else
                            {
                                if (DVIpattern == OutputTechnology.Unknown)
                                {
                                    // HDMIで1台、かつDPを押下
                                    if (hdmiNum == 1)
                                    {
                                        // With exactly one available HDMI path, that path becomes
                                        // DP unless HDMI is requested too. In that case dpTargetid
                                        // keeps its unset value.
                                        dpTargetid = ((hotkeyflag & (uint)HotkeyType.HDMI) == (uint)HotkeyType.HDMI) ? dpTargetid : hdmiMintargetid;
                                    }
                                    else
                                    {
                                        if ((hotkeyflag & (uint)HotkeyType.HDMI) == (uint)HotkeyType.HDMI)
                                        {
                                            // With zero or several HDMI paths, the smallest HDMI
                                            // TargetID becomes DP only when HDMI is also
                                            // requested. With no HDMI path it stays
                                            // UInt32.MaxValue, so nothing changes.
                                            dpTargetid = hdmiMintargetid;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // 取得できたターゲットIDのみ、物理IDを設定を行う。
                    if (hdmiTargetid != UInt32.MaxValue || dpTargetid != UInt32.MaxValue)
                    {
                        // Matching is by TargetID against every item, whether available or not, so
                        // every item that shares a chosen TargetID receives the alias.
                        for (int i = 0; i < item.Count; i++)
                        {
                            if (item[i].TargetID == hdmiTargetid)
                            {
                                item[i].OutputConnectorAlias = OutputTechnology.DVI;
                                item[i].IsUseOutputConnectorAlias = true;
                            }
                            if (item[i].TargetID == dpTargetid)
                            {
                                item[i].OutputConnectorAlias = OutputTechnology.DISPLAYPORT_EXTERNAL;
                                item[i].IsUseOutputConnectorAlias = true;
                            }
                        }
                    }
                }
            }
            return;
        }
    }
}

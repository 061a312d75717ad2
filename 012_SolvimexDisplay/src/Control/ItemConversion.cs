/*
 * Applies connector corrections to a list of display paths and provides comparers that order those
 * paths. Convert asks a BIOS handler which information it offers, then runs one of two multicast
 * converter chains over the same item, passed by ref. ConvertByMapping copies connector display
 * names or aliases from a saved mapping onto matching paths. The three comparers order paths only
 * within one adapter: by connector rank from OutputOrder, by source ID, or by target ID, with the
 * target-ID direction fixed at construction.
 */
using System;
using System.Collections.Generic;
using Solvimex.BIOS;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display.Control
{
    internal class ItemConversion : IDisposable
    {
        /// <summary>
        /// Signature for the chain that takes the BIOS capability and hotkey flag words.
        /// </summary>
        public delegate void ConversionDelegateHandler(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag);
        public ConversionDelegateHandler ConversionDelegate;
        /// <summary>
        /// Signature for the chain that takes BIOS digital port groups keyed by group ID.
        /// </summary>
        public delegate void ConversionDelegateHandler2(GPUType gputype, ref DataType.DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups);
        public ConversionDelegateHandler2 ConversionDelegate2;

        public ItemConversion()
        {
            // 変換処理の登録。各 WA は IsTarget (OS, GPU 種別, HKCU の WA スイッチ) で自身が対象かを判定する
            ConversionDelegate = PreConverter;
            ConversionDelegate += CCD.WA_0001_Misrecognize_dvi_as_hdmi.Converter;
            ConversionDelegate += CCD.WA_0001_Misrecognize_hdmi_as_dvi.Converter;
            ConversionDelegate += CCD.WA_0002_nVIDIA_Misrecognize_dp_as_dvi.Converter;
            ConversionDelegate += CCD.WA_0003_Intel_Misrecognize_dp_as_dvi.Converter;
            ConversionDelegate += CCD.WA_0004_Convert_amd_digital_as_dpdvihdmi.Converter;
            ConversionDelegate += CCD.WA_0004_Convert_intel_digital_as_dpdvihdmi.Converter;
            ConversionDelegate += CCD.WA_0005_Convert_dport_as_vga_onAT.Converter;
            ConversionDelegate += Intel.WA_0004_Convert_intel_digital_as_dpdvihdmi.Converter;
            ConversionDelegate += Intel.WA_0005_Misrecognize_hdmi_as_dvi.Converter;
            ConversionDelegate += Intel.WA_0006_Misrecognize_dp_as_dvi.Converter;
            ConversionDelegate += Intel.WA_0007_Misrecognize_dp_as_hdmi.Converter;
            ConversionDelegate += Intel.WA_0008_Convert_intel_digital_as_dpdvi.Converter;
            ConversionDelegate += AMD.WA_0004_Convert_amd_digital_as_dpdvihdmi.Converter;
            ConversionDelegate += AMD.WA_0005_Convert_amd_digital_as_digital.Converter;
            // Same pattern for the second chain: an empty-effect head followed by the
            // port-information converter.
            ConversionDelegate2 = PreConverter2;
            ConversionDelegate2 += Convert_By_DigitalPortInformation.Converter;
        }

        public void Convert(GPUType gputype, ref DataType.DisplayItem item)
        {
            uint capableflag;
            uint hotkeyflag;

            BIOSHandler bios = null;
            // The handler stays open for the whole block, so the capability check and the data
            // query both use the same instance.
            using (bios = new BIOSHandler())
            {
                if (bios.IsSupportGetDigitalDisplayPortInfo())
                {
                    // Every handler in the chain gets the same ref variable, so a change made by
                    // one handler is seen by the ones after it.
                    ConversionDelegate2(gputype, ref item, bios.GetDigitalDisplayPortInfo());
                }
                else
                {
                    // Both flags start at zero, so converters see no bits set unless
                    // GetDisplayHotkeyFlag writes them.
                    capableflag = 0;
                    hotkeyflag = 0;
                    bios.GetDisplayHotkeyFlag(ref capableflag, ref hotkeyflag);
                    ConversionDelegate(gputype, ref item, capableflag, hotkeyflag);
                }
            }
        }

        public void ConvertByMapping(ref DataType.DisplayItem item, DataType.DisplayItem map)
        {
            // A null item or map returns without touching the item.
            if (item == null || map == null)
            {
                return;
            }
            for (int i = 0; i < item.Count; i++)
            {
                foreach (DataType.DisplayPathInfo p in map)
                {                    
                    // A path matches only when connector, target ID and adapter path are all
                    // equal; every matching map entry is applied, so a later duplicate overwrites
                    // an earlier one.
                    if (item[i].OutputConnector == p.OutputConnector && item[i].TargetID == p.TargetID && item[i].AdapterDevicePath == p.AdapterDevicePath)
                    {
						// A non-empty display name takes precedence; the alias is copied only when
						// the name is empty and the map entry marks the alias as in use, otherwise
						// the path is left as it was.
						if (p.OutputConnectorDisplayName != null && p.OutputConnectorDisplayName.Length>0)
						{
							item[i].OutputConnectorDisplayName = p.OutputConnectorDisplayName;
						}
						else if(p.IsUseOutputConnectorAlias)
						{
							item[i].OutputConnectorAlias  = p.OutputConnectorAlias;
							item[i].IsUseOutputConnectorAlias = p.IsUseOutputConnectorAlias;
						}
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; it serves as the head of ConversionDelegate.
        /// </summary>
        public static void PreConverter(GPUType gputype, ref DataType.DisplayItem item, uint capableflag, uint hotkeyflag)
        {
        }

        /// <summary>
        /// Walks every group's connectors without changing the item or the groups.
        /// </summary>
        public static void PreConverter2(GPUType gputype, ref DataType.DisplayItem item, SortedDictionary<int, DigitalDisplayGroupInfo> groups)
        {
            foreach (int gid in groups.Keys)
            {
                foreach (KeyValuePair<int, DigitalDisplayPortInfo> p in groups[gid].Connectors)
                {
                    // breakpoint
                }
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// 任意で終了処理を行う
        /// true を渡された場合は Dispose() から呼ばれていると判断する
        /// </summary>
        /// <param name="disposing"></param>
        /// <remarks>Dispose() は2回目以降は意味が無いこと</remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            else
            {
                // ファイナライザからの呼び出し
            }
        }

        /// <summary>
        /// オブジェクトリソースを開放する
        /// Dispose() することでファイナライザからの開放処理は不要であることを
        /// 呼出し側に通知すること
        /// Dispose() の2回目の呼出しの場合は何もしないこと
        /// ファイナライザから本メソッドを呼ばないこと
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Orders paths on the same adapter by connector rank, then by TargetID in the direction chosen
    /// at construction.
    /// </summary>
    internal class DisplayPathInfoComparer : IComparer<DataType.DisplayPathInfo>
    {
        /// <summary>
        /// left is returned when x has the smaller TargetID: -1 for ascending, 1 for descending;
        /// right is the opposite value.
        /// </summary>
        private int left;
        private int right;

        public DisplayPathInfoComparer(Boolean isTargetIdAsc)
        {
            if (isTargetIdAsc)
            {
                left = -1;
                right = 1;
            }
            else
            {
                left = 1;
                right = -1;
            }
        }

        public virtual int Compare(DataType.DisplayPathInfo x, DataType.DisplayPathInfo y)
        {
            // Paths on different adapters compare as equal, so only paths sharing an adapter are
            // ordered relative to each other.
            if (x.AdapterDevicePath != y.AdapterDevicePath) return 0;

            int v1, v2;
            OutputTechnology v;

            // When a path is flagged to use its alias, the alias is ranked instead of the reported
            // connector.
            if (x.IsUseOutputConnectorAlias)
            {
                v = x.OutputConnectorAlias;
            }
            else
            {
                v = x.OutputConnector;
            }
            v1 = DisplayPathInfoComparer.OutputOrder(v);

            if (y.IsUseOutputConnectorAlias)
            {
                v = y.OutputConnectorAlias;
            }
            else
            {
                v = y.OutputConnector;
            }
            v2 = DisplayPathInfoComparer.OutputOrder(v);
            // Equal ranks fall back to TargetID; equal IDs as well give 0.
            if (v1 == v2)
            {
                if (x.TargetID < y.TargetID)
                {
                    return left;
                }
                else if (x.TargetID > y.TargetID)
                {
                    return right;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // A lower rank sorts first. For example, v1 = 11 and v2 = 7 gives 1, so x goes
                // after y.
                int sgn = -1;
                if (v1 > v2)
                {
                    sgn *= -1;
                }
                return sgn;
            }
        }
        /// <summary>
        /// Maps a connector to a rank. A value of 0 gives 6 and INTERNAL gives 12; any other
        /// non-positive value gives 0. A positive value is matched as v - 1 against the listed
        /// constants and 7, and an unmatched value gives 0.
        /// </summary>
        public static int OutputOrder(OutputTechnology v)
        {
            int n = 0;
            if ((int)v <= 0)
            {
                if ((int)v == 0)
                {
                    n = 6;
                }
                else if (v == OutputTechnology.INTERNAL)
                {
                    n = 12;
                }
                return n;
            }
            // Shifted by one, so each case constant matches the enum value one above it.
            switch ((int)v - 1)
            {
                case (int)OutputTechnology.HDMI:
                    n = 11;
                    break;
                case (int)OutputTechnology.SDI:
                    n = 10;
                    break;
                case (int)OutputTechnology.DISPLAYPORT_EXTERNAL:
                    n = 9;
                    break;
                case (int)OutputTechnology.COMPONENT_VIDEO:
                    n = 8;
                    break;
                case (int)OutputTechnology.DVI:
                    n = 7;
                    break;
                case (int)OutputTechnology.UDI_EMBEDDED:
                    n = 5;
                    break;
                case 7:
                    n = 4;
                    break;
                case (int)OutputTechnology.COMPOSITE_VIDEO:
                    n = 3;
                    break;
                case (int)OutputTechnology.HD15:
                    n = 2;
                    break;
                case (int)OutputTechnology.SVIDEO:
                    n = 1;
                    break;
            }
            return n;
        }
    }
    /// <summary>
    /// for ExtClone
    /// </summary>
    internal class DisplayPathInfoComparerForClone : IComparer<DataType.DisplayPathInfo>
    {
        /// <summary>
        /// Same meaning as in DisplayPathInfoComparer: the result when x has the smaller TargetID.
        /// </summary>
        private int left;
        private int right;

        public DisplayPathInfoComparerForClone(Boolean isTargetIdAsc)
        {
            if (isTargetIdAsc)
            {
                left = -1;
                right = 1;
            }
            else
            {
                left = 1;
                right = -1;
            }
        }

        /// <summary>
        /// SourceID is compared first and always ascending, whatever direction was passed to the
        /// constructor; connector rank and then TargetID only break ties.
        /// </summary>
        public virtual int Compare(DataType.DisplayPathInfo x, DataType.DisplayPathInfo y)
        {
            if (x.AdapterDevicePath != y.AdapterDevicePath) return 0;
            
            int v1, v2;

			v1 = (int)(x.SourceID);
			v2= (int)(y.SourceID);
			if (v1 > v2)
			{
				return 1;
			}
			else if (v1 < v2)
			{
				return -1;
			}

			// Ranks come from each path's GetOutputConnector result rather than from the alias
			// flag check.
			v1 = DisplayPathInfoComparer.OutputOrder(x.GetOutputConnector());
			v2 = DisplayPathInfoComparer.OutputOrder(y.GetOutputConnector());
            if (v1 == v2)
            {
                if (x.TargetID < y.TargetID)
                {
                    return left;
                }
                else if (x.TargetID > y.TargetID)
                {
                    return right;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // INTERNAL should be placed upper side
				if (x.GetOutputConnector() == OutputTechnology.INTERNAL)
				{
					// Reached only when ranks differ, so INTERNAL goes ahead of any other
					// connector, although its rank of 12 would otherwise put it last.
					return -1;
				}
				else if (y.GetOutputConnector() == OutputTechnology.INTERNAL)
				{
					return 1;
				}
                // Otherwise the lower rank sorts first, as in DisplayPathInfoComparer.
                int sgn = -1;
                if (v1 > v2)
                {
                    sgn *= -1;
                }
                return sgn;
            }
        }
    }

    /// <summary>
    /// Orders paths on the same adapter by TargetID alone; paths on different adapters compare as
    /// equal.
    /// </summary>
    internal class DisplayPathInfoComparerForTargetID : IComparer<DataType.DisplayPathInfo>
    {
        private int left;
        private int right;

        public DisplayPathInfoComparerForTargetID(Boolean isTargetIdAsc)
        {
            if (isTargetIdAsc)
            {
                left = -1;
                right = 1;
            }
            else
            {
                left = 1;
                right = -1;
            }
        }

        public virtual int Compare(DataType.DisplayPathInfo x, DataType.DisplayPathInfo y)
        {
            if (x.AdapterDevicePath != y.AdapterDevicePath) return 0;
            
            if (x.TargetID < y.TargetID)
            {
                return left;
            }
            else if (x.TargetID > y.TargetID)
            {
                return right;
            }
            else
            {
                return 0;
            }
        }
    }

}

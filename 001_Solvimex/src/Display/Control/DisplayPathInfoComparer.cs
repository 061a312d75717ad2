/*
 * Orders display paths of the same adapter for sorting, in three variants that share one set of
 * rules. A path's connector is taken from its alias when IsUseOutputConnectorAlias is set and
 * turned into a rank by OutputOrder, and higher ranks sort first. Ties fall back to TargetID, in
 * the direction chosen at construction and stored in the left and right fields. The clone variant
 * first orders by SourceID and puts INTERNAL connectors ahead, while the TargetID variant compares
 * TargetID alone. Paths on different adapters always compare as equal.
 */
using System.Collections.Generic;
using Solvimex.Display.Type;

namespace Solvimex.Display.Control
{
    internal class DisplayPathInfoComparer : IComparer<DisplayPathInfo>
    {
        // @@@@@ CDDCtlAPI::SortGetAdpterInfoByIdASC
        private int left;
        /// <summary>
        /// left is returned when x has the smaller TargetID and right when x has the larger; the
        /// constructor sets them to -1 and 1 for ascending order or to 1 and -1 for descending.
        /// </summary>
        private int right;

        public DisplayPathInfoComparer(bool isTargetIdAsc)
        {
            if (isTargetIdAsc == true)
            {
                this.left = -1;
                this.right = 1;
            }
            else
            {
                // With isTargetIdAsc false the signs swap, so among paths of equal rank the one
                // with the larger TargetID sorts first.
                this.left = 1;
                this.right = -1;
            }
        }

        #region IComparer<DisplayPathInfo> メンバ

        // 比較アルゴリズム
        // ･比較対象　OutputTechnologyの優先順位
        //   INTERNAL, LVDS, DISPLAYPORT_EXTERNAL, DISPLAYPORT_EMBEDDED, DVI, HDMI, HD15, SDTVDONGLE, D_JPN, COMPONENT_VIDEO, SVIDEO, COMPOSITE_VIDEO, その他
        // ･OutputTechnologyが異なる場合はOutputTechnologyの優先順位で判定
        // ･OutputTechnologyが同じ場合はパラメータのisTargetIdAscを参照し判定(true=昇順, false=降順)

        public virtual int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            // Different adapters give 0, so paths of separate adapters are never ordered against
            // each other here; only paths sharing AdapterDevicePath get a real order.
            if (x.AdapterDevicePath != y.AdapterDevicePath)
            {	// 比較対象のAdapterが異なる場合、順序判定しない。
                return 0;
            }

            uint id1;
            uint id2;

            // 順序判定
            int ox;
            int oy;
            OutputTechnology out1;
            OutputTechnology out2;


            // When the flag is set the alias replaces the reported connector, so the rank reflects
            // the alias; a path whose alias is HDMI ranks 7 whatever OutputConnector holds.
            if (x.IsUseOutputConnectorAlias == true)
            {
                out1 = x.OutputConnectorAlias;
            }
            else
            {
                out1 = x.OutputConnector;
            }
            ox = OutputOrder(out1);

            if (y.IsUseOutputConnectorAlias == true)
            {
                out2 = y.OutputConnectorAlias;
            }
            else
            {
                out2 = y.OutputConnector;
            }
            oy = OutputOrder(out2);

            // Equal ranks fall through to TargetID, including two connectors outside the list that
            // both rank 0.
            if (ox == oy)
            {
                id1 = x.TargetID;
                id2 = y.TargetID;

                // For ascending order, TargetIDs 3 and 5 return left = -1, so x sorts before y;
                // descending returns 1 and x goes after.
                if (id1 < id2)
                {
                    return this.left;
                }
                else if (id1 > id2)
                {
                    return this.right;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Different ranks ignore the direction flag and the higher rank returns -1 and
                // sorts first; x INTERNAL (12) against y HDMI (7) gives ox > oy, ret stays -1 and
                // x comes first, while swapping them gives 1.
                int ret = -1;

                if (ox < oy)
                {
                    ret = -ret;
                }
                return ret;
            }
        }

        // OutputTechnologyの優先順位(値が大きいほど優先)
        public static int OutputOrder(OutputTechnology v)
        {
            // Each case adds one and jumps to the next lower case with goto case, so a value
            // collects one increment per entry from itself down to COMPOSITE_VIDEO: INTERNAL
            // reaches 12, HDMI 7 and COMPOSITE_VIDEO 1, while any value not listed matches no case
            // and stays 0, ranking last.
            int ord = 0;
            switch (v)
            {
                case OutputTechnology.INTERNAL:
                    ord++;
                    goto case OutputTechnology.LVDS;	// 12
                case OutputTechnology.LVDS:
                    ord++;
                    goto case OutputTechnology.DISPLAYPORT_EXTERNAL;	// 11
                case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    ord++;
                    goto case OutputTechnology.DISPLAYPORT_EMBEDDED;	// 10
                case OutputTechnology.DISPLAYPORT_EMBEDDED:
                    ord++;
                    goto case OutputTechnology.DVI;	// 9
                case OutputTechnology.DVI:
                    ord++;
                    goto case OutputTechnology.HDMI;	// 8
                case OutputTechnology.HDMI:
                    ord++;
                    goto case OutputTechnology.HD15;	// 7
                case OutputTechnology.HD15:
                    ord++;
                    goto case OutputTechnology.SDTVDONGLE;	// 6
                case OutputTechnology.SDTVDONGLE:
                    ord++;
                    goto case OutputTechnology.D_JPN;	// 5
                case OutputTechnology.D_JPN:
                    ord++;
                    goto case OutputTechnology.COMPONENT_VIDEO;	// 4
                case OutputTechnology.COMPONENT_VIDEO:
                    ord++;
                    goto case OutputTechnology.SVIDEO;	// 3
                case OutputTechnology.SVIDEO:
                    ord++;
                    goto case OutputTechnology.COMPOSITE_VIDEO;	// 2
                case OutputTechnology.COMPOSITE_VIDEO:
                    ord++;
                    break;	// 1
            }
            return ord;
        }

        #endregion
    }

    /// <summary>
    /// Clone時のDisplayPathInfo Comparer
    /// </summary>
    internal class DisplayPathInfoComparerForClone : IComparer<DisplayPathInfo>
    {
        // @@@@@ CDDCtlAPI::SortGetAdpterInfoByIdASC
        private int left;
        /// <summary>
        /// Same meaning as in DisplayPathInfoComparer: left for the smaller TargetID, right for the
        /// larger, swapped when isTargetIdAsc is false.
        /// </summary>
        private int right;

        public DisplayPathInfoComparerForClone(bool isTargetIdAsc)
        {
            if (isTargetIdAsc == true)
            {
                this.left = -1;
                this.right = 1;
            }
            else
            {
                this.left = 1;
                this.right = -1;
            }
        }

        #region IComparer<DisplayPathInfo> メンバ

        // 比較アルゴリズム
        // ･比較対象はSourceID、OutputTechnologyの優先順位とTargetIdの位置関係
        //   INTERNAL, LVDS, DISPLAYPORT_EXTERNAL, DISPLAYPORT_EMBEDDED, DVI, HDMI, HD15, 
        //   SDTVDONGLE, D_JPN, COMPONENT_VIDEO, SVIDEO, COMPOSITE_VIDEO, その他

        public virtual int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            if (x.AdapterDevicePath != y.AdapterDevicePath)
            {	// 比較対象のAdapterが異なる場合、順序判定しない。
                return 0;
            }

            int sx;
            int sy;
            // SourceID decides first and always in ascending order, whatever isTargetIdAsc says;
            // only paths sharing a SourceID reach the connector rank and TargetID checks.
            sx = (int)x.SourceID;
            sy = (int)y.SourceID;
            if (sx > sy)
            {
                return 1;
            }
            else if (sx < sy)
            {
                return -1;
            }
            else
            {
                uint id1;
                uint id2;

                // 順序判定
                int ox;
                int oy;
                OutputTechnology out1;
                OutputTechnology out2;


                if (x.IsUseOutputConnectorAlias == true)
                {
                    out1 = x.OutputConnectorAlias;
                }
                else
                {
                    out1 = x.OutputConnector;
                }
                // The rank comes from the shared DisplayPathInfoComparer.OutputOrder, so both
                // comparers rank connectors the same way.
                ox = DisplayPathInfoComparer.OutputOrder(out1);

                if (y.IsUseOutputConnectorAlias == true)
                {
                    out2 = y.OutputConnectorAlias;
                }
                else
                {
                    out2 = y.OutputConnector;
                }
                oy = DisplayPathInfoComparer.OutputOrder(out2);

                if (ox == oy)
                {
                    id1 = x.TargetID;
                    id2 = y.TargetID;

                    if (id1 < id2)
                    {
                        return this.left;
                    }
                    else if (id1 > id2)
                    {
                        return this.right;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    // Before the ranks are compared, a path whose GetOutputConnector() is INTERNAL
                    // goes first; this uses that call rather than the alias-aware out1 and out2,
                    // so it can lift a path whose alias ranks lower, and since x is tested first,
                    // x returns -1 if both report INTERNAL.
                    if (x.GetOutputConnector() == OutputTechnology.INTERNAL)
                    {
                        return -1;
                    }

                    if (y.GetOutputConnector() == OutputTechnology.INTERNAL)
                    {
                        return 1;
                    }

                    // Otherwise the higher rank sorts first, as in DisplayPathInfoComparer,
                    // without regard to the direction flag.
                    int ret = -1;

                    if (ox < oy)
                    {
                        ret = -ret;
                    }
                    return ret;
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// TargetIDのDisplayPathInfo Comparer
    /// </summary>
    internal class DisplayPathInfoComparerForTargetID : IComparer<DisplayPathInfo>
    {
        // @@@@@ CDDCtlAPI::SortGetAdpterInfoByIdASC
        private int left;
        private int right;

        public DisplayPathInfoComparerForTargetID(bool isTargetIdAsc)
        {
            if (isTargetIdAsc == true)
            {
                this.left = -1;
                this.right = 1;
            }
            else
            {
                this.left = 1;
                this.right = -1;
            }
        }

        // @@@@@ CDddctlapi::CompAdapterInfoTargetIdList
        #region IComparer<DisplayPathInfo> メンバ

        // 比較アルゴリズム
        // 比較対象はTargetID
        public virtual int Compare(DisplayPathInfo x, DisplayPathInfo y)
        {
            // Paths of different adapters compare equal; within one adapter only TargetID matters
            // and the connector type is ignored.
            if (x.AdapterDevicePath != y.AdapterDevicePath)
            {	// 比較対象のAdapterが異なる場合、順序判定しない。
                return 0;
            }

            uint id1;
            uint id2;

            id1 = x.TargetID;
            id2 = y.TargetID;

            // TargetIDs 2 and 4 give -1 ascending and 1 descending; equal ids give 0.
            if (id1 < id2)
            {
                return this.left;
            }
            else if (id1 > id2)
            {
                return this.right;
            }
            else
            {
                return 0;
            }
        }
        #endregion
    }
}

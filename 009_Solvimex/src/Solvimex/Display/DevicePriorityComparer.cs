/*
 * Sorts adapter/connector pairs so that preferred outputs come first. Each connector type is
 * mapped to a rank: the internal panel is highest, composite video is lowest, and any unlisted
 * type gets zero. A higher rank makes Compare return a negative value, so an ordinary ascending
 * sort puts that pair nearer index 0. Pairs with equal rank are ordered by descending adapter ID.
 */
namespace Solvimex.Display
{
    using System.Collections;
    using System.Collections.Generic;

    class DevicePriorityComparer : IComparer<AdapterAndConnector>
    {
        /// <summary>
        /// Builds the rank by falling through the cases with goto case, adding one per step down to
        /// COMPOSITE_VIDEO. For example, INTERNAL passes all 12 increments and yields 12, HDMI
        /// yields 7, COMPOSITE_VIDEO yields 1, and a value with no case yields 0.
        /// </summary>
        private int convCompareOrder(OutputTechnology x)
        {
            int v = 0;
            switch (x)
            {
                // The cases are chained, so their order is the priority order. Inserting a new
                // technology between two cases shifts the rank of every case above it by one.
                case Solvimex.Display.OutputTechnology.INTERNAL:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.LVDS;
                case Solvimex.Display.OutputTechnology.LVDS:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL;
                case Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.DISPLAYPORT_EMBEDDED;
                case Solvimex.Display.OutputTechnology.DISPLAYPORT_EMBEDDED:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.DVI;
                case Solvimex.Display.OutputTechnology.DVI:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.HDMI;
                case Solvimex.Display.OutputTechnology.HDMI:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.HD15;
                case Solvimex.Display.OutputTechnology.HD15:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.SDTVDONGLE;
                case Solvimex.Display.OutputTechnology.SDTVDONGLE:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.D_JPN;
                case Solvimex.Display.OutputTechnology.D_JPN:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.COMPONENT_VIDEO;
                case Solvimex.Display.OutputTechnology.COMPONENT_VIDEO:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.SVIDEO;
                case Solvimex.Display.OutputTechnology.SVIDEO:
                    v++;
                    goto case Solvimex.Display.OutputTechnology.COMPOSITE_VIDEO;
                case Solvimex.Display.OutputTechnology.COMPOSITE_VIDEO:
                    v++;
                    break;
            }
            return v;
        }
        #region IComparer<AdapterAndConnector> メンバ

        public int Compare(AdapterAndConnector x, AdapterAndConnector y)
        {
            // When x == y holds, the pair counts as equal without reading either connector.
            if (x == y)
            {
                return 0;
            }

            int cx = convCompareOrder(x.OutputConnector);
            int cy = convCompareOrder(y.OutputConnector);

            // The ranks tie, so the adapter ID decides. For example, two HDMI pairs on adapters 3
            // and 1 compare as -1, and adapter 3 sorts first.
            if (cx == cy)
            {
                uint ix = x.AdapterID;
                uint iy = y.AdapterID;

                if (ix == iy)
                {
                    return 0;
                }
                else if (ix > iy)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else if (cx > cy)
            {
                // A higher rank gives -1, so for example INTERNAL (12) sorts before DVI (8).
                return -1;
            }
            else
            {
                return +1;
            }
        }

        #endregion
    }
}

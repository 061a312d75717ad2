using System.Collections.Generic;

namespace Solvimex.Display
{
    class DevicePriorityComparer : IComparer<AdapterAndConnector>
    {

        private int convCompareOrder(OutputTechnology x)
        {
            int order = 0;

            switch (x)
            {
                case OutputTechnology.INTERNAL:
                    order++;
                    goto case OutputTechnology.LVDS;
                case OutputTechnology.LVDS:
                    order++;
                    goto case OutputTechnology.DISPLAYPORT_EXTERNAL;
                case OutputTechnology.DISPLAYPORT_EXTERNAL:
                    order++;
                    goto case OutputTechnology.DISPLAYPORT_EMBEDDED;
                case OutputTechnology.DISPLAYPORT_EMBEDDED:
                    order++;
                    goto case OutputTechnology.DVI;
                case OutputTechnology.DVI:
                    order++;
                    goto case OutputTechnology.HDMI;
                case OutputTechnology.HDMI:
                    order++;
                    goto case OutputTechnology.HD15;
                case OutputTechnology.HD15:
                    order++;
                    goto case OutputTechnology.SDTVDONGLE;
                case OutputTechnology.SDTVDONGLE:
                    order++;
                    goto case OutputTechnology.D_JPN;
                case OutputTechnology.D_JPN:
                    order++;
                    goto case OutputTechnology.COMPONENT_VIDEO;
                case OutputTechnology.COMPONENT_VIDEO:    //Component Video
                    order++;
                    goto case OutputTechnology.SVIDEO;
                case OutputTechnology.SVIDEO:    //S Video
                    order++;
                    goto case OutputTechnology.COMPOSITE_VIDEO;
                case OutputTechnology.COMPOSITE_VIDEO:    //Composite Video
                    order++;
                    break;
                default:
                    break;
            }
            return order;

        }

        #region IComparer<AdapterAndConnector> メンバ

        public virtual int Compare(AdapterAndConnector x, AdapterAndConnector y)
        {
            if (x == y)
            {
                return 0;
            }

            int convX = convCompareOrder(x.OutputConnector);
            int convY = convCompareOrder(y.OutputConnector);

            if (convX == convY)    //外部出力が同じコネクタを持つ時、
            {
                uint IdX = x.AdapterID;
                uint IdY = y.AdapterID;
            
                if (IdX == IdY)
                {
                    return 0;
                }

                int result = -1;
                if (IdX < IdY)
                {
                    result = -result;
                }
                return result;
            }

            int outX = -1;
            if (convX < convY)
            {
                outX = -outX;
            }
            return outX;

        }

        #endregion
    }
}

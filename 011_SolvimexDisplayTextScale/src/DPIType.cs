/*
 * Holds a pixel density in DPI, with 96 DPI counted as 100 percent, and converts it to and from
 * scale percentages and font sizes.
 */
using System;
using System.Windows;
using Solvimex.Utility.View.Misc;

namespace Solvimex.Display.TextScale;
public class DPIType
{
    private int _dpi = 96;

    public DPIType(int dpi)
    {
        _dpi = dpi;
    }
    public static DPIType ByScale(int scale)
    {
        // 125 percent gives 120 DPI, and 150 percent gives 144 DPI.
        return new DPIType((int)Math.Round(96.0 * scale / 100, 0, MidpointRounding.AwayFromZero));
    }
    public int DPI
    {
        get { return _dpi; }
        set { _dpi = value; }
    }

    public int Scale
    {
        get
        {
            // 120 DPI gives 125, and 100 DPI gives 104.17, which rounds to 104.
            return (int)Math.Round(_dpi * 100.0 / 96.0, 0, MidpointRounding.AwayFromZero);
        }
        set
        {
            _dpi = (int)Math.Round((96.0 * value) / 100, 0, MidpointRounding.AwayFromZero);
        }
    }


    public static double ConvertEMtoFontPointSize(double emsize, DPIType dpi)
    {
        // A negative size becomes points; for example, -16 at 96 DPI gives 12. Other sizes are
        // returned unchanged.
        if (emsize < 0)
            return Math.Abs(emsize * 72 / dpi.DPI);
        else
            return emsize;
    }

    public static double ConvertToSimulateFontPointSize(double point, DPIType real, DPIType vir)
    {
        FontSizeConverter fsc = new FontSizeConverter();
        // Integer division: 120 over 96 gives 125, and 100 over 96 gives 104. FontSizeConverter
        // then turns 9pt into 12 pixels, which a ratio of 125 scales to 15.
        double ratio = (vir.DPI * 100) / real.DPI;
        return ((double)fsc.ConvertFromString(string.Format("{0}pt", point))*ratio) / 100;
    }


}

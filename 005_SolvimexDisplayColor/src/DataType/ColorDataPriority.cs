/*
 * Defines color data priority values and a flag set with one color temperature subitem bit.
 */
using System;
using System.Windows;

namespace Solvimex.Display.Color.DataType
{
    public enum ColorDataPriority
    {
        None, GammaRamp, CIExyY, Colors, Undefine
    }

    [Flags]
    public enum CIExyYSubitem
    {
        UseColorTemperatureCollectionArray = 0x1
    }
}

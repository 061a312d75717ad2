/*
 * Flag sets naming colour channels and colour parameters: each All is the OR of the other members
 * (0x02|0x04|0x08 = 0x0e for channels, 0x1f for the five parameters), and White is the same value
 * as channel All.
 */
using System;

namespace Solvimex.Display.Color.DataType
{
    [FlagsAttribute]
    public enum ColorChannel
    {
        Red   = 0x02,
        Green = 0x04,
        Blue  = 0x08,
        All   = 0x0e,
        White = 0x0e,
    }

    [FlagsAttribute]
    public enum ColorParam
    {
        Gamma      = 0x01,
        Brightness = 0x02,
        Contrast   = 0x04,
        Hue        = 0x08,
        Saturation = 0x10,
        All        = 0x1f,
    }
}

/*
 * Turns gamma, brightness and contrast settings into 16-bit ramp tables, and estimates those
 * settings back from an existing ramp. GetGammaRamps either returns a stored table or builds the
 * red, green and blue ramps through GetGammaRamp, which scales and offsets each entry via
 * calcRampValue. CalcFromGammaRamp works the other way, taking brightness from the ramp's end
 * points and gamma and contrast from averages over its inner entries.
 */
using System;
using System.Linq;

namespace Solvimex.Display.Color
{
    public class GammaRampUInt16
    {
        private const double MIN = 0.0;
        private const double MAX = 65535.0;

        /// <summary>
        /// Rounds ratio * pos + off half away from zero and clamps the result to 0..65535; ratio 2,
        /// pos 40000 and off 0 give 80000, which clamps to 65535, and any negative result becomes
        /// 0.
        /// </summary>
        private static UInt16 calcRampValue(double ratio, double pos, double off)
        {
            double v = Math.Round(ratio * pos + off, 0, MidpointRounding.AwayFromZero);
            if (v < MIN) v = MIN;
            else if (v > MAX) v = MAX;
            return (UInt16)(v);
        }

        public static UInt16[] GetGammaRamp(Solvimex.Display.Color.DataType.ColorData gamma,
            Solvimex.Display.Color.DataType.ColorData brightness, Solvimex.Display.Color.DataType.ColorData contrast, int size)
        {
            // A negative size throws here, outside the try. Any exception inside the try is
            // swallowed, and the array is returned as filled so far, with zeros after that point.
            UInt16[] myArray = new UInt16[size];
            try
            {
                // Both values are divisors in the scaling below, so rejecting zero leaves an
                // all-zero array.
                if (contrast.Default == 0.0) throw new Exception("Contrast Default is zero");
                if (brightness.Max == 0.0) throw new Exception("Brighrtness Default is zero");
                if (gamma.Value == 0.0)
                {
                    for (int i = 0; i < myArray.Length; i++)
                        myArray[i] = 0;
                }
                else if (gamma.Value == 1.0)
                {
                    // For j from 0 to 255, (j << 8) | j equals j * 257, so j = 255 reaches 65535.
                    // With contrast Value equal to its Default and brightness 0, entry j is
                    // exactly j * 257.
                    for (int j = 0; j < myArray.Length; j++)
                        myArray[j] = calcRampValue(contrast.Value / contrast.Default, (j << 8) | j, brightness.Value * MAX / brightness.Max);
                    
                }
                else
                {
                    // Entry j is (j / size) raised to 1/gamma, scaled to 65535, plus 0.5: gamma 2,
                    // size 256 and j 64 give 0.5 * 65535 + 0.5 = 32768 before contrast and
                    // brightness apply. Because j / size stays below 1, the top entry stays below
                    // 65535 unless contrast or brightness lift it.
                    double v = 1 / gamma.Value;
                    for (int j = 0; j < myArray.Length; j++)
                        myArray[j] = calcRampValue(
                            contrast.Value / contrast.Default,
                            Math.Pow((double)j / myArray.Length, v) * MAX + 0.5,
                            brightness.Value * MAX / brightness.Max);
                }
            }
            catch (Exception) { }
            return myArray;
        }

        /// <summary>
        /// TargetModeInfo のガンマテーブル、なければ色 (ガンマ・輝度・コントラスト) から R, G, B のランプを作る
        /// </summary>
        public static UInt16[][] GetGammaRamps(Solvimex.Display.DataType.TargetModeInfo tm, int size)
        {
            if (tm.IsUseGammaTable)
            {
                return new UInt16[][] { tm.GammaTable.Red, tm.GammaTable.Green, tm.GammaTable.Blue };
            }
            Solvimex.Display.Color.DataType.ColorsData c = tm.Colors;
            return new UInt16[][] {
                GetGammaRamp(c.Red.Gamma, c.Red.Brightness, c.Red.Contrast, size),
                GetGammaRamp(c.Green.Gamma, c.Green.Brightness, c.Green.Contrast, size),
                GetGammaRamp(c.Blue.Gamma, c.Blue.Brightness, c.Blue.Contrast, size) };
        }

        public static bool CalcFromGammaRamp(UInt16[] ramp, double maxbrightness, double defaultcontrast,
            out double gamma, out double brightness, out double contrast)
        {
            // A null or empty ramp returns false and leaves these starting values: gamma 1,
            // brightness 0 and the given default contrast.
            gamma = 1.0;
            brightness = 0;
            contrast = defaultcontrast;
            if (ramp != null)
            {
                double avg = 0;
                int i, j, start, cnt, stop;
                UInt16 v;
                double val, mi, scale;
                int len = ramp.Length;
                if (len > 0)
                {
                    // Brightness comes from the ends: a nonzero first entry is a positive offset,
                    // a zero first entry with a last entry below 65535 is a negative offset, and a
                    // full 0..65535 span means 0. The value is then taken as a percent of 65535,
                    // so a first entry of 6554 gives 10.
                    v = ramp[0];
                    if (v == 0 && ramp[len - 1] >= MAX)
                        ramp[0] = 0;
                    else if (v > 0)
                        brightness = v;
                    else
                    {
                        v = ramp[len - 1];
                        if (v < MAX)
                            brightness = (v - MAX);
                    }
                    brightness = brightness * 100 / MAX;

                    //Calc Gamma
                    avg = 0;
                    gamma = 1.0;
                    cnt = 0;
                    len = ramp.Length;
                    stop = 0;
                    scale = len - stop;
                    // Each entry after the first that lies strictly between 0 and 65535 adds
                    // log(k/len) / log(v/65535); the end values are skipped because their
                    // logarithms would be undefined or zero. An entry at k/len = 0.25 holding half
                    // of 65535 adds 2, and gamma is the reciprocal of the mean, here 0.5, rounded
                    // to one decimal.
                    for (int k = start = 0; k < ramp.Length; k++)
                    {
                        v = ramp[k];
                        if (0 < k && 0 < v && v < MAX)
                        {
                            mi = k / scale;
                            val = v / (double)MAX;
                            System.Diagnostics.Debug.WriteLine(string.Format("{0} {1}", val, mi));
                            avg += Math.Log(mi) / Math.Log(val);
                            cnt++;
                        }
                    }
                    if (cnt > 0 && avg > 0)
                    {
                        gamma = 1.0 / (avg / cnt);
                    }
                    gamma = Math.Round(gamma, 1, MidpointRounding.AwayFromZero);

                    ////Calc Constrast
                    avg = 0;
                    contrast = defaultcontrast;
                    cnt = 0;
                    // This uses the rounded gamma: each inner entry adds (v/65535)^gamma /
                    // (j/len), and the default contrast is divided by their mean, so a mean of 0.5
                    // doubles it.
                    for (j = start = 0; j < ramp.Length; j++)
                    {
                        v = ramp[j];
                        if (0 < j && 0 < v && v < MAX)
                        {
                            avg += Math.Pow(v / (double)MAX, gamma) / (j / scale);
                            cnt++;
                        }
                    }
                    if (cnt > 0 && avg > 0)
                    {
                        contrast = (1.0 / (avg / cnt)) * defaultcontrast;
                    }

                    brightness = Math.Round(brightness, 0, MidpointRounding.AwayFromZero);
                    contrast = Math.Round(contrast, 0, MidpointRounding.AwayFromZero);

                    return true;
                }
            }
            return false;
        }


    }
}

/*
 * Two WPF multi-value converters size preview elements. DoubleScaledConverter multiplies a length,
 * plus an optional offset, by the ratio of two reference values. DoubleScaledRoundSizeConverter
 * fits the largest box with a given height-to-width ratio inside a width and height, and returns
 * the side chosen by the converter parameter. Both return DependencyProperty.UnsetValue when there
 * are too few values, when a value is not a double, or when the divisor is zero. Neither converter
 * converts back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Solvimex.Display.Configuration
{
    public class DoubleScaledConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // すべて正しい値であることの確認
            if (values == null || values.Length < 3)
                return DependencyProperty.UnsetValue;

            foreach (var item in values)
            {
                // Every entry must be a boxed double, including any beyond the fourth, so an int
                // from a binding also yields UnsetValue.
                if (!(item is double))
                    return DependencyProperty.UnsetValue;
            }

            double element;
            double base1;
            double base2;

            element = (double)values[0];
            base1 = (double)values[1];
            base2 = (double)values[2];

            if (base2 == 0)
            {
                return DependencyProperty.UnsetValue;
            }

            // Only the fourth value is used as an offset, and it is added before scaling. Example:
            // 100, 200, 400 with offset 20 gives (100 + 20) * (200 / 400) = 60.
            if (values.Length > 3)
            {
                element += (double)values[3];
            }

            return element * (base1 / base2);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// 計測画面の大きさを基準に、入力した比率に沿った大きさをさだめ、最大となるようにする。
    /// </summary>
    public class DoubleScaledRoundSizeConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // すべて正しい値であることの確認
            if (values == null || values.Length < 3)
                return DependencyProperty.UnsetValue;

            foreach (var item in values)
            {
                if (!(item is double))
                    return DependencyProperty.UnsetValue;
            }

            bool iswidth = true;
            // Any parameter other than the string "Height", including null, selects the width.
            if (parameter != null && parameter is string)
            {
                var p = parameter as string;
                if (p == "Height")
                    iswidth = false;
            }


            double width;
            double height;
            double ratio;

            width = (double)values[0];
            height = (double)values[1];
            ratio = (double)values[2];

            if (ratio == 0)
            {
                return DependencyProperty.UnsetValue;
            }
            double retWidth = width;
            double retHeight = height;

            // ratio is treated as height divided by width. Example with a 400 x 300 area: ratio
            // 1.5 gives 200 x 300, and ratio 0.5 gives 400 x 200. Ratio 0.9 first gives height
            // 360, which is clamped to 300 with width 333.3.
            if (ratio > 1.0)
            {
                retWidth = height / ratio;
                if (retWidth > width)
                {
                    retWidth = width;
                    retHeight = retWidth * ratio;
                }
            }
            else
            {
                retHeight = width * ratio;
                if (retHeight > height)
                {
                    retHeight = height;
                    retWidth = retHeight / ratio;
                }
            }

            if ( iswidth)
                return retWidth;
            else
                return retHeight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

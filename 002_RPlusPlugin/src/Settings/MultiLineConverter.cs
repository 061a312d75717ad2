/*
 * Converts between stored text with backslash escapes and display text with real line breaks.
 * Convert turns \n into Environment.NewLine and \\ into one backslash, and keeps any other
 * backslash as it is; ConvertBack doubles every backslash and turns each Environment.NewLine into
 * \n. Values that are not strings pass through both ways unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace RPlusPlugin.Settings
{
    public class MultiLineConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string rawstring = value as string;

            if (rawstring == null)
            {
                return value;
            }
            StringBuilder result = new StringBuilder();

            // Example: for a\nb the backslash sits at 1, so a is copied, the newline is added, the
            // scan resumes at 3 with no backslash left, and b is copied as the tail.
            int last = rawstring.IndexOf('\\');
            int processed = 0;
            while (last != -1)
            {
                if (last != processed)
                {
                    result.Append(rawstring,  processed, last - processed);
                }
                // A backslash at the very end has no following character, so it is kept literally.
                if (last != rawstring.Length - 1)
                {
                    switch (rawstring[last + 1])
                    {
                        case '\\':
                            result.Append('\\');
                            last += 2;
                            break;
                        case 'n':
                            result.Append(Environment.NewLine);
                            last += 2;
                            break;
                        // Any other following character keeps the backslash, and only one position
                        // is consumed so that character is copied with the next segment.
                        default:
                            result.Append('\\');
                            last++;
                            break;
                    }

                }
                else
                {
                    result.Append('\\');
                    last++;
                }
                processed = last;
                // After an escape that ends the string, last equals the length and there is
                // nothing left to scan.
                if (last >= rawstring.Length)
                {
                    break;
                }
                last = rawstring.IndexOf('\\', processed);
            }

            // last is -1 when no backslash remained, which leaves a tail to copy, or equals the
            // length when the string ended on an escape, which leaves none.
            if (last < rawstring.Length)
            {
                result.Append(rawstring, processed, rawstring.Length - processed);
            }

            return result.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;

            if (str == null)
            {
                return value;
            }
         
            // Backslashes are doubled first so the \n inserted for line breaks is not doubled; a
            // displayed backslash followed by n becomes \\n, which Convert reads back as that
            // backslash and n.
            return str.Replace(@"\", @"\\").Replace(Environment.NewLine, "\\n");
        }

        #endregion

    }
}

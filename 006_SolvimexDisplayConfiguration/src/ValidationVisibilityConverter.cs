/*
 * Turns a binding to a validation error collection into a Visibility, so that an error marker
 * shows while errors exist.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solvimex.Display.Configuration
{
    public class ValidationVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Validationの状態をVisibilityのに変換
            ReadOnlyObservableCollection<ValidationError> errors = value as ReadOnlyObservableCollection<ValidationError>;
            // A null value, or a value that is not the collection, counts as an error and stays
            // Visible. An empty collection gives Hidden, which keeps the marker's layout space.
            if (errors == null)
                return Visibility.Visible;

            if (errors.Count > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("This method should never be called");
        }

        #endregion
    }
}

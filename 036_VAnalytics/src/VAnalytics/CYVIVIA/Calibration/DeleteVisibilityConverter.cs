/*
 * Turns a bound integer into a Visibility: zero or more shows the element, and a negative value
 * such as -1 collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VAnalytics.CYVIVIA.Calibration
{
  
    public class DeleteVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value  >= 0? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so the binding source is never written back.
            return Binding.DoNothing;
        }
    }
}

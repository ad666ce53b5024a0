/*
 * A binding converter from m/s to km/h and back. Because ProvideValue returns the instance itself,
 * it can be used inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Garlebex.Calibration.Views.Converters
{
    public class MSToKmHConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter
                              , CultureInfo culture)
        {
            // A value that is not a double returns Binding.DoNothing, so the binding target keeps
            // its current value.
            if (!(value is double val)) return Binding.DoNothing;
            // For example, 10 m/s becomes 10 / 1000 * 3600 = 36 km/h, and ConvertBack turns 36
            // into 10.
            return val / 1000.0 * 3600.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter
                              , CultureInfo culture)
        {
            if (!(value is double val)) return Binding.DoNothing;
            return val * 1000.0 / 3600.0;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}

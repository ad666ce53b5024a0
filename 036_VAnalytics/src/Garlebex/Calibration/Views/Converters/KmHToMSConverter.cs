/*
 * A binding converter from km/h to m/s and back. Because ProvideValue returns the instance itself,
 * it can be used inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Garlebex.Calibration.Views.Converters
{
    public class KmHToMSConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter
                              , CultureInfo culture)
        {
            // A value that is not a double returns Binding.DoNothing, so the binding target keeps
            // its current value.
            if (!(value is double val)) return Binding.DoNothing;
            // For example, 36 km/h becomes 36 / 3600 * 1000 = 10 m/s, and ConvertBack turns 10
            // into 36.
            return val / 3600.0 * 1000.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter
                              , CultureInfo culture)
        {
            if (!(value is double val)) return Binding.DoNothing;
            return val * 3600.0 / 1000.0;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}

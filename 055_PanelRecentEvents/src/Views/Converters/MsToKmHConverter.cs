/*
 * Shows speeds in metres per second as km/h and converts edited values back; non-double values
 * pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PanelRecentEvents.Views.Converters
{
    class MsToKmHConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double valueMs)
                return valueMs * 3.6;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double valueKmh)
                return valueKmh / 3.6;

            // Non-double input leaves the source unchanged.
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

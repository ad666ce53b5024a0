/*
 * Shows speeds in metres per second as miles per hour and converts back; non-double values are
 * returned unchanged both ways.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using UtilsCommon;

namespace PanelRecentEvents.Views.Converters
{
    class MsToMlHConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Miles per hour in one metre per second: 3600 / 1609.344 ≈ 2.237, so 10 m/s shows as
        /// about 22.37.
        /// </summary>
        const double ms2mph = 2.2369356;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double ms)
                return ms * ms2mph;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double mh)
                return mh / ms2mph;

            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

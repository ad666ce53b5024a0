/*
 * Converts a 0–23 hour to a 12-hour number when the current culture has an AM designator, and
 * leaves it unchanged otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Player.Pipe.Dialogs.RecordingSettings.Converters
{
    internal class ToHourCultureConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is int i)
                {
                    // Only hours above 12 are reduced: 13 becomes 1, while 12 stays 12 and 0 stays
                    // 0.
                    return string.IsNullOrWhiteSpace(CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator)
                        ? i
                        : i > 12 ? i - 12 : i;
                }
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }
            // Non-int values and failures leave the target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

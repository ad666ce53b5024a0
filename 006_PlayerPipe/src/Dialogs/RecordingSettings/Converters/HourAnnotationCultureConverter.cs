/*
 * Turns an hour number into the current culture's AM/PM designator, shown next to hour labels.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Player.Pipe.Dialogs.RecordingSettings.Converters
{
    internal class HourAnnotationCultureConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is int i)
                {
                    var now = DateTime.Now;
                    // Adds i hours to today's midnight. For example, 13 gives 13:00, which "tt"
                    // formats as "PM" in en-US. Hours of 24 and above roll into the next day.
                    var time = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0) + TimeSpan.FromHours(i);
                    var annotation = time.ToString("tt", CultureInfo.CurrentCulture);
                    // Cultures without designators format "tt" as empty, so "00" is shown instead.
                    return string.IsNullOrWhiteSpace(annotation) ? "00" : annotation;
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

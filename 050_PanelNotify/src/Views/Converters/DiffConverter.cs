/*
 * One-way converter that shows a TimeSpan as hour and minute text and ignores seconds. Any other
 * value becomes an empty string, and conversion back does nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PanelNotify.Views.Converters
{
    class DiffConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan ts)
            {
                // Folds days into hours; for example, 1 day 2 hours gives 26.
                var h = ts.Days * 24 + ts.Hours;
                string hstr = h == 0 ? null : $"{h} {"Hours"}";
                // The minus sign is kept on minutes only when no hour part is shown; for example,
                // -1:30 gives "-1 Hours  30 Minutes".
                int min = hstr == null ? ts.Minutes : Math.Abs(ts.Minutes);
                string minstr = ts.Minutes == 0 ? null : $" {min} {"Minutes"}";
                return (hstr + " " + minstr);
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Returns itself so the converter can be used directly as a markup extension in XAML.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

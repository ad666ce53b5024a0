using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Garlebex.Calibration.Views.Converters
{
    /// <summary>
    /// Formats an integer count of seconds as a seconds unit label, followed by a
    /// minutes-and-seconds breakdown once the count reaches a minute. The unit words come from
    /// application resources at each call.
    /// </summary>
    public class SecExtendedConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter
                              , CultureInfo culture)
        {
            // TryFindResource returns null when a key is missing, and a null string concatenates
            // as empty.
            var sec = (string)Application.Current.TryFindResource("sec");
            var min = (string)Application.Current.TryFindResource("minutesShort");
            var hour = (string)Application.Current.TryFindResource("Hour");
            if (!(value is int val)) return Binding.DoNothing;
            // For example, 90 gives the sec label, a space, and "(1 min 30 sec)" with the resource
            // words. Values under 60 give the label followed by a trailing space.
            return sec + " " + this.GetExt(val, sec, min, hour);
        }

        private string GetExt(int val, string sec, string min, string hour)
        {
            if (val < 60)
                return "";

            // Exactly 3600 is the only value shown in hours. For example, 3661 still comes out as
            // "(61 min 1 sec)".
            if (val == 3600)
                return "(1 " + hour + ")";

            var mins = Math.DivRem(val, 60, out var secs);
            return $"({mins} {min} {secs} {sec})";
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

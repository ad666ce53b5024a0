/*
 * Combines bound bool values for a visibility-style check, with an optional bool parameter that
 * can force false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Player.Pipe.Dialogs.RecordingSettings.Converters
{
    public class IfAnyWithLastConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null parameter is cast to bool, so it must be a bool; false short-circuits to
            // false.
            if (parameter != null && !(bool)parameter)
            {
                return false;
            }

            if (values == null)
            {
                return false;
            }

            // Non-bool values are dropped, so the count below is of bools only.
            var trues = values.OfType<bool>().ToArray();
            try
            {
                if (trues.Length == 2)
                {
                    return trues[0] || trues[1];
                }

                if (trues.Length == 3)
                {
                    // Three bools mean "either of the first two, and the last", e.g. true, false,
                    // false gives false. Any count other than 2 or 3 gives false.
                    return (trues[0] || trues[1]) && trues[2];
                }
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

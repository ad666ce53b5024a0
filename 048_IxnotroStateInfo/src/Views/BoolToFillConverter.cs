/*
 * Turns the nullable error flag into a fill brush for bindings, and returns itself from
 * ProvideValue so it can be used inline as a markup extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Ixnotro.StateInfo.Views
{
    class BoolToFillConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null (unknown state) gives coral, false gives green, true gives red, and any
            // non-bool gives gray. ConvertBack does nothing, so the binding is one-way.
            if (value == null) return Brushes.Coral;
            if (value is bool)
            {
                bool b = (bool)value;
                if (b == false) return Brushes.Green;
                else return Brushes.Red;
            }
            return Brushes.Gray;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

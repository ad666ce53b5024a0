/*
 * Converts a bound value into the application resource stored under that key. Conversion back is
 * never performed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Loggers;

namespace Player.Pipe.UiElements.Converters
{
    class FindResourceConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return Binding.DoNothing;
            object result = Application.Current.TryFindResource(value);
            // A null key returns Binding.DoNothing, but a missing resource is logged with its key
            // and null is passed to the target.
            if (result == null)
                LoggerEx.Log($"Resource was not founded. Resource key={value}");
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        // Helper for supporting XAML markup usage.
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

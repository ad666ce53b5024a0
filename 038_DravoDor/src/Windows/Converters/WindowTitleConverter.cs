/*
 * Builds a window title from the application's "Title" resource and two bound values, appending
 * the second in parentheses only when it differs from the first.
 */
using Loggers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DravoDor.Windows.Converters
{
    class WindowTitleConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var ret = Application.Current.TryFindResource("Title")?.ToString();

            // With anything other than exactly two values, the title is the resource alone, or
            // null if the resource is missing.
            if (values == null || values.Length != 2)
                return ret;

            // The == comparison is made on object, that is by reference. For example, "App", "A",
            // "B" give "App A  (B)", and two references to the same object give "App A ".
            ret = $"{ret} {values[0]}{$"{(values[1] == values[0] ? "" : $"  ({values[1]})")}"}";

            ret.Log("");

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] {Binding.DoNothing};
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

/*
 * Shows the target only when the bound bool? equals the parameter. A parameter that is not a bool,
 * such as text, counts as null, so it matches a null value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PanelDevices.AddCameraWizard.Views.Converters
{
    internal class EqualsToVisibleConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? v = (bool?) value;
            bool? p = parameter is bool ? (bool?)parameter : null;
            return v == p ? Visibility.Visible : Visibility.Hidden;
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

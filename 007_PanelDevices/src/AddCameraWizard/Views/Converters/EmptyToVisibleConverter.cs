/*
 * Turns an empty collection into Visible and a non-empty one into Hidden. A value that is not an
 * ICollection, including null, returns Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PanelDevices.AddCameraWizard.Views.Converters
{
    internal class EmptyToVisibleConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returning itself lets the converter be written inline as a markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value as ICollection;
            if (val != null)
                return val.Count == 0 ? Visibility.Visible : Visibility.Hidden;
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }
}

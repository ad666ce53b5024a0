/*
 * Looks up the application resource keyed by the bound value, for one-way XAML bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Loggers;

namespace DravoDor.PanelVideoChannels.Views.Converters;

public class EventTypeToNameConverter : MarkupExtension, IValueConverter
{
    public object? Convert(object? value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;

        // Null returns null; a key with no resource also gives null.
        return Application.Current.TryFindResource(value);
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing; // Only one way
    /// <summary>
    /// Returning itself lets XAML use it inline.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}

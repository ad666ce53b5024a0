/*
 * Binding converter that shows text only when it has visible content; ConvertBack does nothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixnotro.Storage.Ui.Statistics.Views.Converters;

/// <inheritdoc />
internal class EmptyStringToHiddenConverter : MarkupExtension, IValueConverter
{
    /// <inheritdoc />
    public object? Convert(object? value, Type? targetType, object? parameter,
                          CultureInfo? culture)
    {
        // Null and any value that is not a string give Hidden.
        if (value is not string text)
        {
            return Visibility.Hidden;
        }

        // Whitespace also hides: "  " gives Hidden, "a" gives Visible.
        return string.IsNullOrWhiteSpace(text)
            ? Visibility.Hidden
            : Visibility.Visible;
    }
    
    /// <inheritdoc />
    public object? ConvertBack(object? value, Type? targetType,
                              object? parameter, CultureInfo? culture) =>
        Binding.DoNothing;

    /// <inheritdoc />
    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}

/*
 * Binding converter that shows an integer as text but leaves zero blank; ConvertBack does nothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixnotro.Storage.Ui.Statistics.Views.Converters;

/// <inheritdoc />
internal class RemoveZeroConverter : MarkupExtension, IValueConverter
{
    /// <inheritdoc />
    public object? Convert(object? value, Type? targetType, object? parameter,
                          CultureInfo? culture)
    {
        // Null or any value that is not an int gives an empty string.
        if (value is not int val)
        {
            return "";
        }

        // Zero gives "" while 5 gives "5".
        return val==0
            ? ""
            : val.ToString();
    }
    
    /// <inheritdoc />
    public object? ConvertBack(object? value, Type? targetType,
                              object? parameter, CultureInfo? culture) =>
        Binding.DoNothing;

    /// <inheritdoc />
    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}

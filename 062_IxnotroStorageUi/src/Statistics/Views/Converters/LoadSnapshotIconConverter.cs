/*
 * Binding converter that ignores its input and always returns the application's SnapIcon resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixnotro.Storage.Ui.Statistics.Views.Converters;

/// <inheritdoc />
internal class LoadSnapshotIconConverter : MarkupExtension, IValueConverter
{
    /// <inheritdoc />
    public object? Convert(object? value, Type? targetType, object? parameter,
                          CultureInfo? culture)
    {
        // TryFindResource returns null instead of throwing when no SnapIcon resource exists.
        return Application.Current.TryFindResource("SnapIcon");
    }
    
    /// <inheritdoc />
    public object? ConvertBack(object? value, Type? targetType,
                              object? parameter, CultureInfo? culture) =>
        Binding.DoNothing;

    /// <inheritdoc />
    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}

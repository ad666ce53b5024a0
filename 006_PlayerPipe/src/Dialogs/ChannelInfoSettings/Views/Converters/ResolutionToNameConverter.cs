/*
 * A WPF converter that shows a `Resolutions` value as a name from `ResolutionNameUtil`. It passes
 * the application's "Origin" resource text as the label, or the literal "Origin" if that resource
 * is missing.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.Views.Converters;

internal class ResolutionToNameConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any other value, null included, shows as an empty string.
        if(value is not Resolutions res)
        {
            return "";
        }
        return ResolutionNameUtil.GetName(res, Application.Current.TryFindResource("Origin")?.ToString() ?? "Origin");
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // One-way only: `Binding.DoNothing` leaves the source unchanged.
        return Binding.DoNothing;
    }
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}

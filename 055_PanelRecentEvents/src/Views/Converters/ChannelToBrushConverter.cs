/*
 * Converter that colors a channel: a MediateColorManager passed as the parameter supplies the
 * brush for an Id of a channel config. Any other value or parameter gives a transparent brush.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Behaviors;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using UtilsCommon;

namespace PanelRecentEvents.Views.Converters
{
    class ChannelToBrushConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(parameter is MediateColorManager colormanager
                && value is Id<ICoreChannelConfigModel> id)
                return colormanager.GetForChannel(id);

            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; the binding source is never updated.
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns itself, so XAML can create the converter inline as a markup extension.
            return this;
        }
    }
}

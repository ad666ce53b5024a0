/*
 * Turns a string array of stream URIs into one host name for display, preferring an entry that
 * starts with "rtsp". Null, non-array input or an empty array yields Binding.DoNothing, and
 * conversion back is never done.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace PanelDevices.Views.Converters
{
    [ExcludeFromCodeCoverage]
    internal class UrisSelectorConverter: MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return Binding.DoNothing;
            switch (value)
            {
                case string [] uris:
                {
                    // The prefix match is case-sensitive; with an HTTP entry first and an RTSP
                    // entry second, the second entry's host is returned.
                    var rtsp = uris.Where(i => i.StartsWith("rtsp")).ToArray();
                    var item = rtsp.Any() ? rtsp[0] : uris.FirstOrDefault();
                    if (item is null)
                        return Binding.DoNothing;
                
                    var uri = new Uri(item, UriKind.RelativeOrAbsolute);
                    return uri.Host;
                }
                default:
                    return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, without
        /// declaring a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

/*
 * Converts a bound resource key into an Image control showing the matching BitmapImage from the
 * application's resources. Because it is a MarkupExtension that returns itself, it can be used
 * directly in XAML.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace Player.Pipe.UiElements.Converters
{
    class FindIconConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null key, or a resource that is missing or is not a BitmapImage, yields
            // Binding.DoNothing, which leaves the target unchanged.
            if (value == null) return Binding.DoNothing;
            var TryFindRes = Application.Current.TryFindResource(value) as BitmapImage;
            if (TryFindRes == null) return Binding.DoNothing;
            WriteableBitmap myBitmap = new WriteableBitmap(TryFindRes);

            // Freezing makes the copied bitmap read-only and usable from other threads.
            myBitmap.Freeze();

            return new System.Windows.Controls.Image()
            {
                Source= myBitmap
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        // Helper for supporting XAML markup usage.
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

/*
 * Builds the empty-result message for a date filter by filling the NoRecordings resource string
 * with the filter's From and To, written in the current culture's short date and time patterns.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;

namespace VideoArchive.Views.Converters
{
    internal class NoRecordTextFromFilterConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value returns DoNothing, so the binding keeps its current text.
            if (!(value is DateFilterModel model))
                return Binding.DoNothing;

            var format = $"{CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern} {CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern}";

            var fallbackStr = Application.Current.TryFindResource("NoRecordings").ToString();
            
            // A null From or To becomes a null argument, which string.Format writes as empty text.
            return string.Format(fallbackStr, model.From?.ToString(format), model.To?.ToString(format));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: edits never flow back to the source.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Returns itself, so the converter can be used directly as a markup extension in XAML.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}

/*
 * Multi-value converter that shows or collapses an item by search text. values[0] is the text,
 * values[1] the item, and the parameter an ArrayList of property names to search.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using UtilsDisposables;

namespace PanelRecentEvents.Views.Converters
{
    class FilterConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is ArrayList filterFieldNames))
                return Binding.DoNothing;

            // Each named property is read as text, translated through resources, null ones
            // dropped, then lowercased.
            var val = filterFieldNames.OfType<string>().ToArray().SafeSelect(i => values[1].GetPropertyString(i)).Where(i => i != null).Select(i => Application.Current.TryFindResource(i)?.ToString() ?? i).Select(i => i.ToLower()).ToArray();
            var filter = values[0].ToString().ToLower().Split(' ').Where(s => !string.IsNullOrWhiteSpace(s));

            string[] filters = filter.Distinct().ToArray();

            // An empty search shows everything; otherwise a single term found in a single field is
            // enough, so "gate xyz" shows any item containing "gate".
            return filters.Length == 0 ? Visibility.Visible : val.Any(p => filters.Any(p.Contains)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

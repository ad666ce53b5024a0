/*
 * Multi-value converters, each also a MarkupExtension whose ProvideValue returns the instance
 * itself, so XAML can create one inline in a MultiBinding. Two of them compare a pair of
 * Directions values and choose a brush or an opacity. The third turns point view models into a
 * PointCollection. All three are one-way: ConvertBack only returns an array holding
 * Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using ShapesControl.ViewModels;

namespace ShapesControl.Converters
{
    class DirectionToBrush : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects exactly three bound values: Directions in values[0] and values[1], and a
            // Brush in values[2]. Binding.DoNothing leaves the target unchanged while the count
            // differs or any source is still unset.
            if(values == null || values.Length != 3)
                return Binding.DoNothing;
            if(values.Any(v => v == DependencyProperty.UnsetValue))
                return Binding.DoNothing;

            var dir       = (Directions) values[0];
            var direction = (Directions) values[1];
            var brush     = (Brush)values[2];
            var transparent = Brushes.Transparent;

            // Both on values[1] shows the brush whatever values[0] is. Otherwise only an exact
            // match shows it, so two different directions give Transparent.
            if(direction == Directions.Both)
                return brush;
            
            return dir == direction ? brush : transparent;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] {Binding.DoNothing};
        }
    }

    class DirectionToOpacity : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null || values.Length != 3)
                return Binding.DoNothing;
            if(values.Any(v => v == DependencyProperty.UnsetValue))
                return Binding.DoNothing;

            var dir        = (Directions) values[0];
            var direction = (Directions) values[1];
            var transparent = 1.0;
            var op          = 0.2;

            // Same rule as DirectionToBrush, applied to opacity: a match or Both gives full 1.0,
            // and any other pair gives 0.2.
            if(direction == Directions.Both)
                return transparent;

            return dir == direction ? transparent : op;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] {Binding.DoNothing};
        }
    }

    class PointsViewModelsToPointsConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null)
                return Binding.DoNothing;
            if(values.Length != 3)
                return Binding.DoNothing;

            // values[0] must be a collection of PointViewModel, and values[1] and values[2]
            // doubles. The two sizes only gate the result and both must be above zero. The points
            // use VisualX and VisualY as they are, so a zero-sized layout yields Binding.DoNothing
            // rather than an empty collection.
            var pnts = values[0] as System.Collections.Generic.ICollection<PointViewModel>;
            var w = (double) values[1];
            var h = (double) values[2];
            if(pnts != null && w > 0 && h > 0)
            {
                return new PointCollection(pnts.Select(p => new Point(p.VisualX, p.VisualY)).ToList());
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] {Binding.DoNothing};
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}

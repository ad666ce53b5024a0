/*
 * Turns a video layout value into a brush that draws the layout as a grid of white-outlined cells,
 * for use as a binding converter. ProvideValue returns the instance itself, so markup can use it
 * directly. A VideoLayouts value is first resolved to a LayoutInf through LayoutFactory, and both
 * kinds then go through CreateForLayoutInf. Any other value, and every ConvertBack call, yields
 * Binding.DoNothing, which leaves the binding target or source unchanged.
 */
using Ixnotro.Common.Types;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.Utils;
using Loggers;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using UtilsCommon;

namespace DravoDor.Windows.Converters
{
    class LayoutToBrushConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VideoLayouts)
            {
                var layout = (VideoLayouts) value;

                return CreateForLayout(layout);
            }

            if (value is LayoutInf)
            {
                var layout = (LayoutInf) value;

                return CreateForLayoutInf(layout);
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        Brush CreateForLayoutInf(LayoutInf layout)
        {
            // The fixed 60 by 40 transparent border is the canvas the VisualBrush scales to fill
            // whatever it paints.
            var border = new Border
                {Background = Brushes.Transparent, Width = 60, Height = 40, Child = null};

            // UniformGrid gives each cell the same size, taken from the layout's Rows and Columns.
            var grd = new UniformGrid()
            {
                Margin = new Thickness(2), Rows = layout.Rows, Columns = layout.Columns,
                HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch
            };

            // One rectangle is added per cell, Columns times Rows in all; a 3 by 2 layout gives 6
            // cells. A count of zero adds none and leaves only the transparent border. Exceptions
            // inside the loop are logged.
            Enumerable.Range(0, layout.Columns*layout.Rows)
                .ForEach(i =>
                {
                    var rect = new Rectangle()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Fill = Brushes.Transparent,
                        Stretch = Stretch.Fill,
                        Stroke = Brushes.White,
                        StrokeThickness = 1.7
                    };
                    grd.Children.Add(rect);
                }, e => LoggerEx.Log(e));

            border.Child = grd;
            border.UpdateLayout();
            return new VisualBrush(border);
        }

        Brush CreateForLayout(VideoLayouts layout)
        {
            // Named layouts are mapped to their rows and columns by LayoutFactory, then drawn the
            // same way as a LayoutInf.
            var layoutRes = LayoutFactory.Instance.GetForLayout(layout);

            return CreateForLayoutInf(layoutRes);
        }
    }
}

/*
 * Grid that shows one editable horizontal marker, built from a HorizontalMarker set in Source.
 * Each Source change throws away the old shape and builds a new HorisontalMarkerShape, using the
 * IsTop and IsEditableShape values current at that moment. Later changes to Length and
 * IsEditableShape are forwarded to the live shape. A change to IsTop alone does not rebuild the
 * shape; only a new Source does.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using VAnalytics.CYVIVIA.Adapters;
using VAnalytics.VaCommon.Shapes;
using Ellipse = VAnalytics.VaCommon.Shapes.Ellipse;
using Polygon = VAnalytics.CYVIVIA.Adapters.Polygon;

namespace VAnalytics.CYVIVIA.Calibration
{
    public class HorisontalMarkerLayer : Grid
    {
        public static readonly DependencyProperty IsTopProperty = DependencyProperty.Register(nameof(IsTop), typeof(bool), typeof(HorisontalMarkerLayer));
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(nameof(Length), typeof(double), typeof(HorisontalMarkerLayer), new PropertyMetadata(0d, OnLengthPropertyChanged));

        public static readonly DependencyProperty IsEditableShapeProperty =
            DependencyProperty.Register(nameof(IsEditableShape), typeof(bool), typeof(HorisontalMarkerLayer),
                new UIPropertyMetadata(false, OnIsEditableShapePropertyChanged));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
                nameof(Source),
                typeof(HorizontalMarker),
                typeof(HorisontalMarkerLayer),
                new PropertyMetadata(null, OnSourceChanged));

        private HorisontalMarkerShape shape;

        public bool IsTop
        {
            get { return (bool)GetValue(IsTopProperty); }
            set { SetValue(IsTopProperty, value); }
        }

        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }
        static void OnLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layer = d as HorisontalMarkerLayer;
            // Forwards the length to the current shape, which exists only after Source has been
            // set once.
            layer.shape.Length = (double)e.NewValue;
        }
        public bool IsEditableShape
        {
            get { return (bool)GetValue(IsEditableShapeProperty); }
            set { SetValue(IsEditableShapeProperty, value); }
        }
        static void OnIsEditableShapePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hmarker = (d as HorisontalMarkerLayer).shape;

            // Before the first Source change there is no shape, so only the property value is
            // kept; it is applied when the shape is built.
            if (hmarker == null)
                return;

            hmarker.IsEditable = (bool)e.NewValue;
            // Z-index 1 raises an editable marker layer above siblings with the default index, and
            // -1 puts it under them so clicks reach the layers beneath.
            Panel.SetZIndex((d as HorisontalMarkerLayer), hmarker.IsEditable ? 1 : -1);
        }

        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layer = d as HorisontalMarkerLayer;
            // A null source or one that is not a HorizontalMarker gives null here, and the layer
            // is then left empty.
            var src = e.NewValue as HorizontalMarker;
            // A new shape is built even for a null source, so it still exists for later Length and
            // IsEditableShape changes.
            layer.shape = new HorisontalMarkerShape(layer.IsTop);
            layer.shape.IsEditable = layer.IsEditableShape;

            layer.Children.Clear();

            if (src == null)
                return;

            // The source's length is copied when the shape is built; later changes reach the shape
            // only through this layer's Length.
            layer.shape.Length = src.Length;
            layer.shape.Nodes = new ObservableCollection<Ellipse>();
            // Point1 is added as node 0 and Point2 as node 1; the shape's label placement reads
            // these two nodes.
            layer.shape.Nodes.Add(src.Point1);
            layer.shape.Nodes.Add(src.Point2);

            layer.Children.Add(layer.shape);

        }

        public HorizontalMarker Source
        {
            get { return (HorizontalMarker)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}

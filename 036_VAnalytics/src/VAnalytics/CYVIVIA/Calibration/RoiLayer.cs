/*
 * Grid holding a single RoiShape built from a Polygon Source and switching its editing on or off.
 * Each Source change replaces the shape with a new one. IsEditableRoi sets the shape's editability
 * and raises the layer above its siblings or moves it below them.
 */
using System.Windows;
using System.Windows.Controls;
using VAnalytics.CYVIVIA.Adapters;

namespace VAnalytics.CYVIVIA.Calibration
{
    public class RoiLayer : Grid
    {
        public static readonly DependencyProperty IsEditableRoiProperty =
            DependencyProperty.Register("IsEditableRoi", typeof(bool), typeof(RoiLayer), new UIPropertyMetadata(false, OnIsEditableRoiPropertyChanged));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Polygon), typeof(RoiLayer),
                                        new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// Replaced on every Source change; both callbacks reach it through the layer instance.
        /// </summary>
        private RoiShape shape = new RoiShape();

        #region Properties

        private static void OnIsEditableRoiPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RoiLayer roiLayer = d as RoiLayer;
            bool set = (bool)e.NewValue;

            roiLayer.shape.SetIsEditable(set);
            // ZIndex 1 while editable puts the layer above siblings at the default 0 for drawing
            // and hit testing, and -1 puts it below them.
            Panel.SetZIndex(roiLayer, roiLayer.shape.IsEditable ? 1 : -1);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var src = e.NewValue as Polygon;
            var layer = d as RoiLayer;

            // A new shape is made on every source change so no node state carries over; a null src
            // leaves the shape without nodes.
            layer.shape = new RoiShape();
            layer.Children.Clear();

            if (src != null)
                layer.shape.Nodes = src.Nodes;
            // The current IsEditableRoi is applied again so the new shape matches the layer's
            // mode.
            layer.shape.SetIsEditable(layer.IsEditableRoi);

            layer.Children.Add(layer.shape);
        }

        public bool IsEditableRoi
        {
            get { return (bool)GetValue(IsEditableRoiProperty); }
            set { SetValue(IsEditableRoiProperty, value); }
        }

        public Polygon Source
        {
            get { return (Polygon)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        #endregion
    }
}

/*
 * Polygon that draws a horizontal marker with a white text label in a Viewbox, placed under the
 * midpoint of the first two nodes. The label text comes from application resources and depends
 * only on whether the shape was built for a top camera; the numeric Length is not shown. The
 * label's Viewbox is resized in step with changes to the shape's width. Each time the Viewbox size
 * changes, its height is written to a static field and a static event is raised, so all instances
 * share them and the last resize wins.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using VAnalytics.VaCommon.Shapes;
using VAnalytics.VaCommon.Tools;
using Polygon = VAnalytics.VaCommon.Shapes.Polygon;

namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// Interaction logic for HorisontalMarkerShape.xaml
    /// </summary>
    public partial class HorisontalMarkerShape : Polygon
    {
        public delegate void CurrentLabelHeightChanged(double height);
        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public static event CurrentLabelHeightChanged OnCurrentLabelHeightChanged = height => { };
        public static double ViewboxHeight = 0;
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(nameof(Length), typeof(double), typeof(HorisontalMarkerShape), new PropertyMetadata(0d, OnLengthChanged));

        private readonly bool _isTopCamera;
        private TextBlock _label;
        private Viewbox _viewbox;

        private static void OnLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorisontalMarkerShape shape = d as HorisontalMarkerShape;
            if (shape == null) return;
            if (shape._isTopCamera)
            {
                // FindResource throws if the key is missing, and the cast needs the resource to be
                // a string.
                shape._label.Text = (string)Application.Current.FindResource("AvgObjSize");
            }
            else
            {
                shape._label.Text = (string)Application.Current.FindResource("MinObjSize");
            }
        }
        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }




        protected override void OnMove(EventArgs args)
        {
            // Centers the label under the node midpoint and 10 px below it. For example, nodes
            // (100,50) and (300,70) with a 40 px wide label give a left of 180 and a top of 70.
            // This needs at least two nodes.
            _viewbox.Margin = new Thickness((Nodes[0].X + Nodes[1].X) / 2d - _label.ActualWidth/2, ((Nodes[0].Y + Nodes[1].Y) / 2d) + 10, 0, 0);

            base.OnMove(args);
        }
        protected override void OnChangedEditableMode(EventArgs args)
        {
        }

        public HorisontalMarkerShape(bool isTopCamera)
        {
            _isTopCamera = isTopCamera;
            _viewbox = new Viewbox();
            _label = new TextBlock();
            _label.FontSize = 14;
            _label.Background = Brushes.White;
            _viewbox.Child = _label;
            _viewbox.Stretch = Stretch.Uniform;
            _viewbox.SizeChanged += (a, b) => { ViewboxHeight = _viewbox.ActualHeight; OnCurrentLabelHeightChanged(ViewboxHeight); };
            // The label is added to Children before InitializeComponent runs.
            Children.Add(_viewbox);
            InitializeComponent();
        }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {

            var difference = sizeInfo.NewSize.Width - sizeInfo.PreviousSize.Width;
            // The label width changes by one seventh of the shape's width change. For example, 700
            // to 770 px adds 10 px to the Viewbox.
            var width = _viewbox.ActualWidth + difference / 7;
            // This is skipped on the first layout, when the previous width is 0, and whenever the
            // result would not be positive.
            if (sizeInfo.PreviousSize.Width > 0 && width > 0)
            {
                _viewbox.Width = width;
            }
            base.OnRenderSizeChanged(sizeInfo);
        }
    }
}

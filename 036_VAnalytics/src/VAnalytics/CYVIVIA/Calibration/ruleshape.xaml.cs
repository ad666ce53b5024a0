/*
 * Draws a rule region as an editable polygon that takes its nodes from the bound RuleRegion, with
 * the region's name in a label placed at the average of the nodes. The Source change callback
 * moves the property-change subscription from the old region to the new one, and each change
 * notification rewrites the label. In edit mode, a double click either removes the node under the
 * mouse or inserts a node into the edge nearest the pointer, using a point-to-segment distance.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using VAnalytics.VaCommon.Shapes;
using System.Windows.Input;
namespace VAnalytics.CYVIVIA.Calibration
{
    /// <summary>
    /// RuleShape.xaml.cs
    /// </summary>
    public partial class RuleShape : Polygon
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Adapters.RuleRegion), typeof(RuleShape),
       new PropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged)));
        /// <summary>
        /// This label shows the region name; it sits in a Viewbox that scales it to a shared
        /// height, and OnMove positions the Viewbox.
        /// </summary>
        private TextBlock _label;
        private Viewbox _viewbox;
        private static void OnSourceChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var shape = d as RuleShape;
            if (shape == null)
                return;
            // The old region is unhooked first, so a region that is no longer bound stops
            // rewriting this shape's label.
            var previous = e.OldValue as Adapters.RuleRegion;
            if (previous != null)
                previous.PropertyChanged -= shape.RuleRegionOnPropertyChanged;
            var tripwire = e.NewValue as Adapters.RuleRegion;
            if (tripwire == null)
                return;
            shape.Nodes = tripwire.Nodes;
            shape._label.Text = string.Format("{0}", tripwire.Name);
            tripwire.PropertyChanged += shape.RuleRegionOnPropertyChanged;
            

        }

     

        private void RuleRegionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _label.Text = string.Format("{0}", Source.Name);
            
        }

        public Adapters.RuleRegion Source
        {
            get { return (Adapters.RuleRegion)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        protected override void OnMove(EventArgs args)
        {
            // Centres the label on the node average. For example, nodes (0,0), (100,0), (100,50)
            // and (0,50) with a 40 by 20 label give a left margin of 30 and a top margin of 15.
            _viewbox.Margin = new Thickness(GetPolyCentroid(this).X-_label.ActualWidth/2, GetPolyCentroid(this).Y- _label.ActualHeight / 2, 0, 0);
            base.OnMove(args);
        }

        protected override void OnChangedEditableMode(EventArgs args)
        {
            base.OnChangedEditableMode(args);
        }

        public RuleShape() : base()
        {
            _label = new TextBlock();
            _label.Background = Brushes.White;
            _label.FontSize = 14;
            _viewbox = new Viewbox();
            _viewbox.Child = _label;
            _viewbox.Stretch = Stretch.Uniform;
            _viewbox.Height = HorisontalMarkerShape.ViewboxHeight;
            // Every RuleShape follows the label height published by HorisontalMarkerShape.
            HorisontalMarkerShape.OnCurrentLabelHeightChanged += (height) =>
            {
                _viewbox.Height = height;
            };
            InitializeComponent();
            Children.Add(_viewbox);

            OnChangedEditableMode(null);
        }
        /// <summary>
        /// This is the plain average of the node coordinates, not the area centroid; with no nodes
        /// it divides 0 by 0, which gives NaN.
        /// </summary>
        private static Point GetPolyCentroid(Polygon poly)
        {
            double dCentroidX = 0;
            double dCentroidY = 0;
            foreach (Ellipse node in poly.Nodes)
            {
                dCentroidX += node.X;
                dCentroidY += node.Y;
            }
            return new Point(dCentroidX / poly.Nodes.Count, dCentroidY / poly.Nodes.Count);
        }
        private void addNodeClick(object sender, RoutedEventArgs e)
        {
            var dist = double.MaxValue;
            double temp;
            var indexMin = 0;
            var p = Mouse.GetPosition(this);
            // Checks each edge from node i-1 to node i and keeps the i of the closest one, so
            // inserting at i puts the new node between those two nodes.
            for (int i = 1; i < Nodes.Count; i++)
            {
                temp = SegmentDistToPoint(new Point(Nodes[i - 1].X, Nodes[i - 1].Y), new Point(Nodes[i].X, Nodes[i].Y), p);
                if (temp < dist)
                {
                    dist = temp;
                    indexMin = i;
                }
            }
            // The closing edge from the last node back to the first is tested separately; if it is
            // the closest, the node goes in at index 0, which on the closed outline also lies
            // between the last and first nodes.
            temp = SegmentDistToPoint(new Point(Nodes[Nodes.Count - 1].X, Nodes[Nodes.Count - 1].Y), new Point(Nodes[0].X, Nodes[0].Y), p);
            if (temp < dist)
            {
                dist = temp;
                indexMin = 0;
            }

            Nodes.Insert(indexMin, new Ellipse { X = p.X, Y = p.Y});
        }
        /// <summary>
        /// Projects p onto the line through p1 and p2, clamps the projection to the segment, and
        /// returns the straight-line distance. For example, with p1 (0,0), p2 (10,0) and p (15,5),
        /// u is 1.5, which clamps to 1, so the nearest point is (10,0) and the distance is about
        /// 7.07.
        /// </summary>
        public static double SegmentDistToPoint(Point p1, Point p2, Point p)
        {
            Point x2y2 = new Point(p2.X - p1.X, p2.Y - p1.Y);

            double sqr_x2y2 = x2y2.X * x2y2.X + x2y2.Y * x2y2.Y;
            double px1x2y1 = ((p.X - p1.X) * x2y2.X + (p.Y - p1.Y) * x2y2.Y);

            double u = px1x2y1 / sqr_x2y2;
            if (u > 1) u = 1; else if (u < 0) u = 0;

            double x = p1.X + u * x2y2.X;
            double y = p1.Y + u * x2y2.Y;

            double dx = x - p.X;
            double dy = y - p.Y;

            double dist = Math.Sqrt(dx * dx + dy * dy);

            return dist;
        }

        private void removeClick(object sender, RoutedEventArgs e)
        {
            int i = Nodes.IndexOf((((MenuItem)sender).Parent as ContextMenu).PlacementTarget as Ellipse);
            // Removal is allowed only while more than three nodes remain, so the region keeps at
            // least a triangle.
            if (i > -1 && Nodes.Count > 3)
                Nodes.RemoveAt(i);
        }

        private void Polygon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && IsEditable)
            {
                Ellipse el = null;
                var point = Mouse.GetPosition(this);

                foreach (Ellipse item in Nodes)
                {
                    if (item.IsMouseOver)
                    {
                        el = item;
                        break;
                    }
                }
                // With four or more nodes, a double click on a node deletes it; in every other
                // case, including a click on a node of a triangle, it adds a node at the pointer.
                if (el != null && Nodes.Count > 3)
                    Nodes.Remove(el);
                else
                    addNodeClick(null, null);
            }
        }
    }
}

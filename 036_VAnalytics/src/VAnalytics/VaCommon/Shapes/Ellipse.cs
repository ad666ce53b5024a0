using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VAnalytics.VaCommon.Shapes
{
    /// <summary>
    /// A node of a Polygon: a small circle centred on (X, Y) in the polygon's coordinates. While
    /// its polygon is editable it can be dragged with the left mouse button; every change of X
    /// or Y raises Moved.
    /// </summary>
    public class Ellipse : FrameworkElement
    {
        public const double Radius = 5;

        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(nameof(X), typeof(double), typeof(Ellipse), new PropertyMetadata(0d, OnPositionChanged));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register(nameof(Y), typeof(double), typeof(Ellipse), new PropertyMetadata(0d, OnPositionChanged));

        public event EventHandler Moved;

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public Brush Fill { get; set; } = Brushes.White;
        public Brush Stroke { get; set; } = Brushes.Black;

        public Ellipse()
        {
            Width = 2 * Radius;
            Height = 2 * Radius;
            Cursor = Cursors.Hand;
            UpdatePlacement();
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (Ellipse)d;
            node.UpdatePlacement();
            node.Moved?.Invoke(node, EventArgs.Empty);
        }

        private void UpdatePlacement()
        {
            Canvas.SetLeft(this, X - Radius);
            Canvas.SetTop(this, Y - Radius);
        }

        private Polygon Owner => VisualTreeHelper.GetParent(this) as Polygon;

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawEllipse(Fill, new Pen(Stroke, 1), new Point(Radius, Radius), Radius, Radius);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Owner?.IsEditable != true) return;
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// A dragged node stays inside its polygon's area.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var owner = Owner;
            if (!IsMouseCaptured || owner == null) return;
            var p = e.GetPosition(owner);
            X = Math.Max(0, Math.Min(owner.ActualWidth, p.X));
            Y = Math.Max(0, Math.Min(owner.ActualHeight, p.Y));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured) ReleaseMouseCapture();
        }
    }
}

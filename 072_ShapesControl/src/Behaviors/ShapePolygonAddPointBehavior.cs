/*
 * Inserts a new vertex into a polygon when the user double-clicks it. A double-click mouse binding
 * on the polygon runs a command that turns the cursor position into fractions of the host size. It
 * then finds the polygon edge nearest that point with SegmentDistToPoint and passes the point and
 * that edge's first vertex to PolygonVM.AddPoint. Any exception is written to the console.
 */
using ShapesControl.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors
{
    internal class ShapePolygonAddPointBehavior : ReloadBehavior<System.Windows.Shapes.Polygon>
    {
        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));
        public bool Enabled { get => (bool)GetValue(EnabledProperty); set => SetValue(EnabledProperty, value); }

        public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
        public FrameworkElement Host { get => (FrameworkElement)GetValue(HostProperty); set => SetValue(HostProperty, value); }

        public static readonly DependencyProperty PolygonVMProperty = PropDpEx.Register(nameof(PolygonVM));
        public PolygonShapeViewModel PolygonVM { get => (PolygonShapeViewModel)GetValue(PolygonVMProperty); set => SetValue(PolygonVMProperty, value); }

        public ShapePolygonAddPointBehavior() : base(HostProperty, PolygonVMProperty)
        {

        }

        protected override IDisposable RunAction()
        {
            CompositeTrack disp = new CompositeTrack();

            //Добавление точки
            var AddGestureDoubleClick = new MouseGesture(MouseAction.LeftDoubleClick);
            // The second lambda lets the command run only while Enabled is true, and it reads
            // Enabled each time it is queried.
            var AddCommand = new SimpleCommand<object>(
                 _ =>
                 {
                     try
                     {
                         Point mousePos = Mouse.GetPosition(Host);
                         // Dividing by the host size gives coordinates as fractions of the host:
                         // on a 200 by 100 host, a click at (50, 25) becomes (0.25, 0.25). These
                         // values are compared with the X and Y of the point view models, not with
                         // VisualX and VisualY.
                         double x = mousePos.X / Host.ActualWidth;
                         double y = mousePos.Y / Host.ActualHeight;
                         Point point = new Point(x, y);

                         // Appending the first point closes the ring, so for points A, B and C the
                         // pairs are AB, BC and CA, and the closing edge can also be chosen. With
                         // no points, First throws, and the catch below logs it.
                         var points = PolygonVM.Points
                                    .Concat(new[] { PolygonVM.Points.First() })
                                    .ToArray();
                         //Ближайший к указанной точке сегмент
                         var selected = points
                                    .Zip(points.Skip(1), (p1, p2) => new { p1, p2 })
                                    .Select(pair => new
                                    {
                                        pair,
                                        dist = SegmentDistToPoint(GetPoint(pair.p1), GetPoint(pair.p2), point)
                                    })
                                    .OrderBy(i => i.dist)
                                    .First();
                         //Вставка новой точки перед началом найденного сегмента
                         PolygonVM.AddPoint(point, selected.pair.p1);

                     }
                     catch (Exception ex)
                     {
                         Console.WriteLine(ex);
                     }

                 },
                    _ => Enabled);

            AssociatedObject.InputBindings.Add(new MouseBinding(AddCommand, AddGestureDoubleClick));

            return disp;
        }

        private Point GetPoint(PointViewModel pvm)
        {
            return new Point(pvm.X, pvm.Y);
        }
        /// <summary>
        /// Projects p onto the line through p1 and p2 as p1 + t·(p2 − p1) and clamps t to [0, 1] so
        /// the foot stays on the segment. It returns the distance from p to that foot. For p1 (0,
        /// 0), p2 (1, 0) and p (0.5, 0.3), t is 0.5 and the result is 0.3. For p (2, 1), t is 2,
        /// clamped to 1, and the result is the distance to (1, 0), about 1.414.
        /// </summary>
        private double SegmentDistToPoint(Point p1, Point p2, Point p)
        {
            var d = new Point(p2.X - p1.X, p2.Y - p1.Y);

            var l2 = d.X * d.X + d.Y * d.Y;      // i.e. |p2-p1|^2 -  avoid a sqrt

            var t = ((p.X - p1.X) * d.X + (p.Y - p1.Y) * d.Y) / l2;
            if (t > 1)
            {
                t = 1;
            }
            else if (t < 0)
            {
                t = 0;
            }

            double x = p1.X + t * d.X;
            double y = p1.Y + t * d.Y;

            var dx = x - p.X;
            var dy = y - p.Y;

            return Math.Sqrt(dx * dx + dy * dy);
        }
    }

}

/*
 * Places and turns a direction triangle at the midpoint of a line given by two point view models,
 * and lets a left click toggle the line's direction. RunAction merges the visual X and Y streams
 * of both ends, each seeded with its current value. On each emission it builds a frozen
 * rotate-then-translate transform from the view models. A mouse binding on the triangle XORs its
 * TriangleType into the view model's Direction.
 */
using ShapesControl.Controls;
using ShapesControl.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors {
    internal class DirectionBehavior : ReloadBehavior<DirectionTriangle> {
        public static readonly DependencyProperty StartPointProperty = PropDpEx.Register<PointViewModel> ("StartPoint");
        public static readonly DependencyProperty StopPointProperty = PropDpEx.Register<PointViewModel> ("StopPoint");
        public static readonly DependencyProperty TriangleTypeProperty = PropDpEx.Register<Directions> ("TriangleType");
        public static readonly DependencyProperty VmProperty = PropDpEx.Register<TripwireShapeViewModel> ("Vm");

        public DirectionBehavior() : base (StopPointProperty, StartPointProperty, TriangleTypeProperty, VmProperty) { }

        public PointViewModel StartPoint {
            get => (PointViewModel) GetValue (StartPointProperty);
            set => SetValue (StartPointProperty, value);
        }

        public PointViewModel StopPoint {
            get => (PointViewModel) GetValue (StopPointProperty);
            set => SetValue (StopPointProperty, value);
        }

        public Directions TriangleType {
            get => (Directions) GetValue (TriangleTypeProperty);
            set => SetValue (TriangleTypeProperty, value);
        }

        public TripwireShapeViewModel Vm {
            get => (TripwireShapeViewModel) GetValue (VmProperty);
            set => SetValue (VmProperty, value);
        }

        protected override IDisposable RunAction() {
            CompositeTrack d = [];

            // Merge fires on any single coordinate change; the handler ignores the emitted value
            // and re-reads all four coordinates from the view models.
            _ = SafeEx.Subscribe (new[] { StartPoint, StopPoint }
                    .Select(p => new[] {
                        p.FromDependencyProperty<double> (PointViewModel.VisualXProperty).StartWith (p.VisualX),
                        p.FromDependencyProperty<double> (PointViewModel.VisualYProperty).StartWith (p.VisualY) })
                    .SelectMany(i => i).Merge(), _ => {
                        Point a = new(StartPoint.VisualX, StartPoint.VisualY);
                        Point b = new(StopPoint.VisualX, StopPoint.VisualY);
                        Point center = new((a.X + b.X) / 2, (a.Y + b.Y) / 2);
                        // v1 points from stop to start and v2 is (0,-1). Example: start (0,0) and
                        // stop (10,0) give v1 (-1,0), and AngleBetween(v2, v1) is -90 degrees.
                        Vector v1 = new(a.X - b.X, a.Y - b.Y);
                        v1.Normalize();
                        Vector v2 = new Point() - new Point(0, 1);
                        v2.Normalize();
                        double ang = Vector.AngleBetween(v2, v1);
                        // FromRight adds 180 so the triangle faces the other side of the line; the
                        // example above becomes 90.
                        ang = TriangleType == Directions.FromRight ? ang + 180 : ang;
                        RotateTransform rt = new(ang);
                        rt.Freeze();
                        TranslateTransform tt = new(center.X, center.Y);
                        tt.Freeze();
                        // Rotation comes first so the triangle turns about its own origin before
                        // being moved to the midpoint; the reverse order would swing it around the
                        // canvas origin.
                        TransformGroup tg = new();
                        tg.Children.Add(rt);
                        tg.Children.Add(tt);
                        tg.Freeze();
                        AssociatedObject.RenderTransform = tg;
                    }, (e) => Console.WriteLine(e), d);

            MouseGesture gest = new(MouseAction.LeftClick);
            MouseBinding mb = new() { Gesture = gest, Command = new SimpleCommand<object> (_ => {
                Directions direct = Vm.Direction;
                // XOR toggles this triangle's TriangleType bits in the current Direction, so a
                // second click on the same triangle restores the earlier value.
                int res = (int) TriangleType ^ (int) direct;
                Vm.SetDirection ((Directions) res);
            }, _ => true) };
            _ = AssociatedObject.InputBindings.Add (mb);

            return d;
        }
    }
}

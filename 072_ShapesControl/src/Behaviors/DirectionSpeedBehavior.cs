/*
 * Places, stretches and turns a direction triangle between two lines, each given by a start and a
 * stop point view model. RunAction combines the visual X and Y streams of all four points, each
 * seeded with its current value. On every update it builds a frozen scale, translate and rotate
 * transform. That transform centres the triangle halfway between the two line midpoints and aims
 * it from the other line's midpoint toward the main one. A left-click mouse binding is also
 * attached to the triangle.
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
    internal class DirectionSpeedBehavior : ReloadBehavior<DirectionTriangle> {
        public static readonly DependencyProperty OtherStartProperty = PropDpEx.Register<PointViewModel> ("OtherStart");
        public static readonly DependencyProperty OtherStopProperty = PropDpEx.Register<PointViewModel> ("OtherStop");
        public static readonly DependencyProperty StartPointProperty = PropDpEx.Register<PointViewModel> ("StartPoint");
        public static readonly DependencyProperty StopPointProperty = PropDpEx.Register<PointViewModel> ("StopPoint");
        public static readonly DependencyProperty TriangleTypeProperty = PropDpEx.Register<Directions> ("TriangleType");
        public static readonly DependencyProperty VmProperty = PropDpEx.Register<SpeedwareShapeViewModel> ("Vm");

        public DirectionSpeedBehavior() : base (StopPointProperty, StartPointProperty, OtherStartProperty, OtherStopProperty, TriangleTypeProperty, VmProperty) { }

        public PointViewModel OtherStart {
            get => (PointViewModel) GetValue (OtherStartProperty);
            set => SetValue (OtherStartProperty, value);
        }

        public PointViewModel OtherStop {
            get => (PointViewModel) GetValue (OtherStopProperty);
            set => SetValue (OtherStopProperty, value);
        }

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

        public SpeedwareShapeViewModel Vm {
            get => (SpeedwareShapeViewModel) GetValue (VmProperty);
            set => SetValue (VmProperty, value);
        }

        protected override IDisposable RunAction() {
            CompositeTrack d = [];

            // CombineLatest waits until each of the eight streams has produced a value; StartWith
            // supplies those at once, so the first transform is built on subscription.
            SafeEx.Subscribe(new[] { StartPoint, StopPoint, OtherStart, OtherStop }
                    .Select(p => new[] {
                        p.FromDependencyProperty<double> (PointViewModel.VisualXProperty).StartWith (p.VisualX),
                        p.FromDependencyProperty<double> (PointViewModel.VisualYProperty).StartWith (p.VisualY) })
                    .SelectMany(i => i).CombineLatest(), _ => {
                        Point mainA = new(StartPoint.VisualX, StartPoint.VisualY);
                        Point mainB = new(StopPoint.VisualX, StopPoint.VisualY);
                        Point mainM = new((mainA.X + mainB.X) / 2, (mainA.Y + mainB.Y) / 2);
                        Point otherA = new(OtherStart.VisualX, OtherStart.VisualY);
                        Point otherB = new(OtherStop.VisualX, OtherStop.VisualY);
                        Point otherM = new((otherA.X + otherB.X) / 2, (otherA.Y + otherB.Y) / 2);
                        Point finM = new((mainM.X + otherM.X) / 2, (mainM.Y + otherM.Y) / 2);
                        // v1 runs from the other midpoint to the main one and v2 is (-1,0).
                        // Example: main midpoint (100,0) and other midpoint (0,0) give v1 (1,0),
                        // and AngleBetween(v2, v1) is 180.
                        Vector v1 = new(mainM.X - otherM.X, mainM.Y - otherM.Y);
                        v1.Normalize();
                        Vector v2 = new Point() - new Point(1, 0);
                        v2.Normalize();
                        double ang = Vector.AngleBetween(v2, v1);
                        // The X scale is the distance from finM to the other midpoint divided by
                        // 15; in the example finM is (50,0), so X is stretched by 50/15, about
                        // 3.33, while Y stays 1.
                        ScaleTransform st = new(Point.Subtract(finM, otherM).Length / (15), 1);
                        st.Freeze();
                        RotateTransform rt = new(ang);
                        // The rotation centre is set to finM because rotation is applied last,
                        // after the translation has already moved the triangle to that point.
                        rt.CenterX = finM.X;
                        rt.CenterY = finM.Y;
                        rt.Freeze();
                        TranslateTransform tt = new(finM.X, finM.Y);
                        tt.Freeze();
                        // Order matters: scale about the origin, move to finM, then turn about
                        // finM, so the stretch runs along the shape's own X axis before it is
                        // aimed.
                        TransformGroup tg = new();
                        tg.Children.Add(st);
                        tg.Children.Add(tt);
                        tg.Children.Add(rt);
                        tg.Freeze();
                        AssociatedObject.RenderTransform = tg;
                    }, (e) => Console.WriteLine(e), d);

            MouseGesture gest = new(MouseAction.LeftClick);
            MouseBinding mb = new() { Gesture = gest };
            _ = AssociatedObject.InputBindings.Add (mb);

            return d;
        }
    }
}

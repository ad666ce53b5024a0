/*
 * Keeps a Canvas's children in step with a collection of point view models, one ShiftPoint control
 * per point. RunAction listens to the collection's change notifications, starting with the current
 * collection. On each signal it clears the canvas and rebuilds every child, giving each new
 * control its point as DataContext. Subscribe then ties the point's VisualX and VisualY to
 * Canvas.Left and Canvas.Top. One rebuild's per-point subscriptions share a composite held in a
 * serial slot, and that slot belongs to the composite that RunAction returns.
 */
using ShapesControl.Controls;
using ShapesControl.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors {
    internal class CanvasChildrenBehavior : ReloadBehavior<Canvas> {
        public static readonly DependencyProperty PointsProperty = PropDpEx.Register<ObservableCollection<PointViewModel>> ("Points");

        public CanvasChildrenBehavior() : base() {
        }

        public ObservableCollection<PointViewModel> Points {
            get => (ObservableCollection<PointViewModel>) GetValue (PointsProperty);
            set => SetValue (PointsProperty, value);
        }

        protected override IDisposable RunAction() {
            CompositeTrack d = [];
            SerialTrack behDisp = d.AddNew<SerialTrack> (new SerialTrack ());
            // StartWith(Points) makes the first rebuild happen at once, before any change
            // notification arrives.
            SafeEx.Subscribe (Points.ObserveCollectionChanged ().Select (_ => Points).StartWith (Points), (ObservableCollection<PointViewModel> p) => {
                // The slot is emptied before the new composite is installed, so the previous
                // rebuild's position subscriptions are let go before fresh controls are created.
                behDisp.Disposable = null;
                CompositeTrack subscrDisp = [];
                behDisp.Disposable = subscrDisp;
                AssociatedObject.Children.Clear ();
                Points.Select (i => {
                    ShiftPoint c = new() {
                        DataContext = i
                    };
                    subscrDisp.Add (Subscribe (c, i));
                    return c;
                }).ToArray ().ForEach (c => AssociatedObject.Children.Add (c), e => Console.WriteLine (e));
            }, e => Console.WriteLine (e), d);
            return d;
        }
        /// <summary>
        /// Returns one composite holding both position subscriptions of a control, so dropping it
        /// stops that control from following its point.
        /// </summary>
        private IDisposable Subscribe (UIElement host, PointViewModel Point) {
            CompositeTrack c = [];
            _ = SafeEx.Subscribe (Point.FromDependencyProperty<double> (PointViewModel.VisualXProperty),
                i => Canvas.SetLeft (host, i),
                (Exception e) => Console.WriteLine (e), c);
            _ = SafeEx.Subscribe (Point.FromDependencyProperty<double> (PointViewModel.VisualYProperty),
                i => Canvas.SetTop (host, i),
                (Exception e) => Console.WriteLine (e), c);
            return c;
        }
    }
}

/*
 * Keeps the point view models of a collection informed of a host element's current size. At the
 * start and after each collection change, the size subscription is replaced with one that uses the
 * latest collection. That subscription passes the current size at once, and every later size, to
 * Update on each point.
 */
using ShapesControl.ViewModels;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using System.Windows;
using System;
using System.Reactive.Linq;

namespace ShapesControl.Behaviors {
    internal class EllipseInitBehavior : ReloadBehavior<FrameworkElement> {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<FrameworkElement> ("Host");
        public static readonly DependencyProperty PointsProperty = PropDpEx.Register<FastObservableCollection<PointViewModel>> ("Points");
        public EllipseInitBehavior () : base (HostProperty, PointsProperty) { }

        public FrameworkElement Host {
            get => (FrameworkElement) GetValue (HostProperty);
            set => SetValue (HostProperty, value);
        }

        public FastObservableCollection<PointViewModel> Points {
            get => (FastObservableCollection<PointViewModel>) GetValue (PointsProperty);
            set => SetValue (PointsProperty, value);
        }

        protected override IDisposable RunAction () {
            CompositeTrack d = new ();
            SerialTrack subs = d.AddNew <SerialTrack>(new SerialTrack ());
            _ = SafeEx.Subscribe (Points.ObserveCollectionChanged ().Select (_ => Points).StartWith (Points), (FastObservableCollection<PointViewModel> p) => {
                // The serial slot is cleared before the new size subscription is assigned, so the
                // slot holds just one size subscription.
                subs.Disposable = null;
                subs.Disposable = Host.ObserveSizeChanged ().Select (_ => new Size (Host.ActualWidth, Host.ActualHeight)).StartWith (new Size (Host.ActualWidth, Host.ActualHeight)).Subscribe (size => {
                    Console.WriteLine ();
                    p.ForEach (i => i.Update (size), e => Console.WriteLine (e));
                }, e => Console.WriteLine (e));
            }, e => Console.WriteLine (e), d);
            return d;
        }
    }
}

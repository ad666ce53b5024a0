/*
 * Pushes a host element's actual size to a line's start and stop point view models through their
 * Update method, once at the start and again on every size change. The subscription lives in the
 * composite returned from RunAction.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using ShapesControl.ViewModels;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors {
    internal class EllipseLineInitBehavior : ReloadBehavior<FrameworkElement> {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<FrameworkElement> ("Host");
        public static readonly DependencyProperty StartPointProperty = PropDpEx.Register<PointViewModel> ("StartPoint");
        public static readonly DependencyProperty StopPointProperty = PropDpEx.Register<PointViewModel> ("StopPoint");

        public EllipseLineInitBehavior () : base (HostProperty, StartPointProperty, StopPointProperty) { }

        public FrameworkElement Host {
            get => (FrameworkElement) GetValue (HostProperty);
            set => SetValue (HostProperty, value);
        }

        public PointViewModel StartPoint {
            get => (PointViewModel) GetValue (StartPointProperty);
            set => SetValue (StartPointProperty, value);
        }

        public PointViewModel StopPoint {
            get => (PointViewModel) GetValue (StopPointProperty);
            set => SetValue (StopPointProperty, value);
        }

        protected override IDisposable RunAction () {
            CompositeTrack d = [];
            // The size is read from ActualWidth and ActualHeight rather than taken from the event,
            // and StartWith supplies the size at subscription time so both points are updated
            // before the first resize.
            _ = SafeEx.Subscribe(Host.ObserveSizeChanged ().Select (_ => new Size (Host.ActualWidth, Host.ActualHeight)).StartWith (new Size (Host.ActualWidth, Host.ActualHeight)), (Size size) => {
                    StartPoint.Update (size);
                    StopPoint.Update (size);
                }, e => Console.WriteLine (e), d);
            return d;
        }
    }
}

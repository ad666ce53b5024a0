/*
 * Lets the user drag a set of points by dragging the associated element. A left-button press, when
 * Enabled, captures the mouse to the element, and a left-button release frees it. The
 * capture-changed handler then builds or drops the drag subscription, so capture is the single
 * switch between idle and dragging. While dragging, each point keeps the offset it had from the
 * mouse at the start of the drag, measured in Host coordinates.
 */
using UtilsWpf;
using Loggers;
using UtilsDisposables;
using ShapesControl.ViewModels;
using System.Linq;
using System.Reactive;
using ShapesControl.Results;
using Ixnotro.Common.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Reactive.Disposables;
using System;
using System.Reactive.Linq;
namespace ShapesControl.Behaviors
{
    class ShapePositionBehavior : ReloadBehavior<System.Windows.FrameworkElement>
    {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
        public System.Windows.FrameworkElement Host { get { return (System.Windows.FrameworkElement)GetValue(HostProperty); } set { SetValue(HostProperty, value); } }
        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));
        public bool Enabled { get { return (bool)GetValue(EnabledProperty); } set { SetValue(EnabledProperty, value); } }
        public static readonly DependencyProperty PointsProperty = PropDpEx.Register(nameof(Points));
        public System.Collections.Generic.ICollection<PointViewModel> Points { get { return (System.Collections.Generic.ICollection<PointViewModel>)GetValue(PointsProperty); } set { SetValue(PointsProperty, value); } }

        public ShapePositionBehavior()
        : base(HostProperty, PointsProperty, EnabledProperty)
        { }

        protected override IDisposable RunAction()
        {
            var d = new CompositeTrack();

            var moveDisp = d.AddNew(new SerialTrack());
            AssociatedObject.ObserveIsMouseCapturedChanged().Subscribe(c =>
            {
                // The slot is cleared on every capture change, so when capture moves away or is
                // released no drag handler remains.
                moveDisp.Disposable = null;
                if (ReferenceEquals(Mouse.Captured, AssociatedObject))
                {
                    moveDisp.Disposable = Points
                        .Select(point =>
                        {
                            // The offset is taken once per point when the drag subscription is
                            // built: with the mouse at (100,50) and the point at (90,40), the
                            // shift is (10,10).
                            var i = Mouse.GetPosition(Host);
                            var shift = new Point(i.X - point.VisualX, i.Y - point.VisualY);
                            return AssociatedObject
                             .ObserveMouseMove(false)
                             .Select(_ => new { shift, point });
                        }, e => { })
                        .Merge()
                        .Subscribe(mm =>
                        {
                            var size = new System.Windows.Size(Host.ActualWidth, Host.ActualHeight);
                            var i = Mouse.GetPosition(Host);
                            // Each move places the point at the mouse minus its start offset, so a
                            // mouse at (120,70) with shift (10,10) gives (110,60); the Host size
                            // is passed along to SetPosition.
                            var x = i.X - mm.shift.X;
                            var y = i.Y - mm.shift.Y;
                            mm.point.SetPosition(new Point(x, y), size);
                        }, e => { });
                }
            }, e => LoggerEx.Log(e), d);

            AssociatedObject.ObserveMouseLeftButtonDown(false).Where(_ => Enabled)
                .Subscribe(md => { Mouse.Capture(AssociatedObject); }, e => LoggerEx.Log(e), d);

            // Releasing capture raises the capture-changed notification above, which ends the
            // drag.
            AssociatedObject.ObserveMouseLeftButtonUp()
                .Subscribe(md => { Mouse.Capture(null); }, e => LoggerEx.Log(e), d);
            return d;
        }

    }
}

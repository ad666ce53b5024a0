/*
 * Lets the user drag a line shape by both endpoints at once. RunAction waits until VisualX and
 * VisualY of StartPoint and StopPoint have all produced a value, then adds three mouse handlers to
 * one CompositeTrack. A left press on the line, while Enabled, captures the mouse. The capture
 * starts move tracking that shifts both point view models with the cursor. A left release drops
 * the capture, and the next capture change clears the tracking. The returned CompositeTrack holds
 * every subscription made here.
 */
using ShapesControl.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors
{
    internal class ShapeLineBehavior : ReloadBehavior<Line>
    {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
        public FrameworkElement Host { get => (FrameworkElement)GetValue(HostProperty); set => SetValue(HostProperty, value); }

        public static readonly DependencyProperty StartPointProperty = PropDpEx.Register(nameof(StartPoint));
        public PointViewModel StartPoint { get => (PointViewModel)GetValue(StartPointProperty); set => SetValue(StartPointProperty, value); }

        public static readonly DependencyProperty StopPointProperty = PropDpEx.Register(nameof(StopPoint));
        public PointViewModel StopPoint { get => (PointViewModel)GetValue(StopPointProperty); set => SetValue(StopPointProperty, value); }

        public static readonly DependencyProperty EnabledProperty = PropDpEx.Register(nameof(Enabled));
        public bool Enabled { get => (bool)GetValue(EnabledProperty); set => SetValue(EnabledProperty, value); }



        public ShapeLineBehavior() : base(HostProperty, StartPointProperty, StopPointProperty, EnabledProperty)
        {

        }

        protected override IDisposable RunAction()
        {
            CompositeTrack disp = new CompositeTrack();

            // CombineLatest over the four coordinate streams fires only after every stream has
            // emitted. Take(1) then makes the handler setup below run once per RunAction, so later
            // coordinate changes do not add the handlers again.
            new PointViewModel[] { StartPoint, StopPoint }
                .Select(p => new IObservable<double>[]
                    {
                        p.FromDependencyProperty<double>(PointViewModel.VisualXProperty),
                        p.FromDependencyProperty<double>(PointViewModel.VisualYProperty)
                    })
                .SelectMany(i => i)
                .CombineLatest()
                .Take(1)
                .Subscribe(__ =>
                {
                    //Переключатель наблюдателя за перемещением курсора
                    SerialTrack moveDisp = disp.AddNew(new SerialTrack());

                    //Реагируем на перехват/освобождение курсора
                    AssociatedObject
                    .ObserveIsMouseCapturedChanged()
                    .Subscribe(c =>
                    {
                        // The slot is cleared on every capture change, before the check, so a
                        // release leaves no move subscription in it and a new capture replaces any
                        // old one.
                        moveDisp.Disposable = null;
                        if (Mouse.Captured == AssociatedObject)
                        {
                            moveDisp.Disposable = new PointViewModel[] { StartPoint, StopPoint }
                            .Select(point =>
                            {
                                // The offset between the cursor and each point is taken once, at
                                // capture, so the grabbed spot stays under the cursor. With the
                                // cursor at (100, 50) and StartPoint at visual (80, 40), shift is
                                // (20, 10). After the cursor moves to (130, 70), the point is set
                                // to (110, 60).
                                Point start = Mouse.GetPosition(Host);
                                Point shift = new Point(start.X - point.VisualX, start.Y - point.VisualY);

                                return AssociatedObject
                                    .ObserveMouseMove()
                                    .Select(_ => new { shift, point });
                            },
                            e => { })
                            .Merge()
                            .Subscribe(mm =>
                            {
                                // The host size is read on each move, not at capture, so
                                // SetPosition gets the current size even if the host resizes
                                // during a drag.
                                Size size = new Size(Host.ActualWidth, Host.ActualHeight);

                                Point now = Mouse.GetPosition(Host);
                                double x = now.X - mm.shift.X;
                                double y = now.Y - mm.shift.Y;
                                mm.point.SetPosition(new Point(x, y), size);
                            },
                            e => { });
                        }
                    },
                    e => Console.WriteLine(e),
                    disp)
                    ;

                    AssociatedObject
                    .ObserveMouseLeftButtonDown()
                    .Where(_ => Enabled)
                    .Subscribe(md =>
                        {
                            // Marking the press handled stops it from going further. Capturing the
                            // mouse on the line raises the capture change above, which starts
                            // tracking. Presses are filtered out while Enabled is false.
                            md.Handled = true;
                            Mouse.Capture(AssociatedObject);
                        },
                        e => Console.WriteLine(e),
                        disp)
                        ;
                    AssociatedObject
                        .ObserveMouseLeftButtonUp()
                        .Subscribe(md =>
                            {
                                // The release does not check Enabled, so a drag still ends on
                                // button up even if Enabled changed during it.
                                Mouse.Capture(null);
                            },
                            e => Console.WriteLine(e),
                            disp)
                            ;
                },
                    e => Console.WriteLine(e)
                    , disp);

            return disp;

        }
    }

}

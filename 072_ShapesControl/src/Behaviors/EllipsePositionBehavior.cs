/*
 * Lets the user drag one point with the left mouse button. Pressing captures the mouse on the
 * attached element, every capture change starts or stops a pointer-move subscription, and
 * releasing the button gives capture up. While the element holds capture, each move writes the
 * pointer position, measured relative to Host, into Point together with Host's current size. The
 * move subscription lives in its own slot inside the track returned from RunAction, so it can be
 * replaced on each capture change while the three long-lived subscriptions stay in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilsWpf;
using UtilsDisposables;
using ShapesControl.ViewModels;

namespace ShapesControl.Behaviors
{
    /// <summary>
    /// Позиционирует указанную точку внутри элемента в случае взаимодействия с ним мыши
    /// </summary>
    class EllipsePositionBehavior: ReloadBehavior<Controls.ShiftPoint>
    {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<FrameworkElement, EllipsePositionBehavior>(nameof(Host));
        public FrameworkElement? Host { get => (FrameworkElement?)GetValue(HostProperty); set => SetValue(HostProperty, value); }
        public static readonly DependencyProperty PointProperty = PropDpEx.Register<PointViewModel?, EllipsePositionBehavior>(nameof(Point));
        public PointViewModel? Point { get => (PointViewModel?)GetValue(PointProperty); set => SetValue(PointProperty, value); }

        public EllipsePositionBehavior()                
            : base(HostProperty, PointProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var disp = new CompositeTrack();

            // The slot holds at most one move subscription at a time. Assigning a new value
            // replaces the subscription it held before.
            var moveDisp = disp.AddNew(new SerialTrack());//отдельный карман для подписки на передвижения мыши

            AssociatedObject.ObserveIsMouseCapturedChanged()
                .SubscribeSafe(c =>
                {
                    
                    // The slot is cleared first so that a move subscription left from an earlier
                    // capture is dropped. No moves are handled once capture passes to another
                    // element or to none.
                    moveDisp.Disposable = null;
                    if (Mouse.Captured == AssociatedObject)
                    {
                        moveDisp.Disposable = AssociatedObject.ObserveMouseMove()
                            .Subscribe(mm =>
                            {
                                // The position is taken relative to Host, not to the attached
                                // element, so it is in the same frame as the Host size passed
                                // beside it.
                                var mpos = Mouse.GetPosition(Host);
                                Point!.SetPosition(mpos, new(Host!.ActualWidth, Host.ActualHeight));
                            }, e =>
                            {
                                System.Console.WriteLine(e);
                            });

                    }
                   

                }, e =>
                {
                    System.Console.WriteLine(e);
                }, disp);


            AssociatedObject.ObserveMouseLeftButtonDown()
                .SubscribeSafe(md =>
                {
                    Mouse.Capture(AssociatedObject);                    
                }, e =>
                {
                    System.Console.WriteLine(e);
                }, disp);
            
            FrameworkElementEx.ObserveMouseLeftButtonUp(AssociatedObject)
                .SubscribeSafe(md =>
                {
                    Mouse.Capture(null);
                }, e =>
                {
                    System.Console.WriteLine(e);
                }, disp);

            return disp;
        }
    }
}

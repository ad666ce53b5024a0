/*
 * Rotates two pairs of points together around a shared pivot while the user drags the attached
 * element with the left mouse button. One stream combines the X and Y of all four points. Its
 * first subscription keeps the element at the midpoint of StartPoint and StopPoint. Its second
 * subscription runs only once and wires press, capture and release handling. On capture, the four
 * positions and the pivot are snapshotted. Each pointer move then computes the angle turned since
 * the press, rotates the snapshots by it and writes the results back through SetPosition.
 */
using Ixnotro.Common;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UtilsCommon;
using UtilsWpf;
using UtilsDisposables;
using ShapesControl.ViewModels;

namespace ShapesControl.Behaviors
{
    /// <summary>
    /// Вращает указанные точки внутри элемента в случае взаимодействия с ними мыши
    /// </summary>
    class EllipseRotateBehavior: ReloadBehavior<Controls.RotatePoint>
    {
        public static readonly DependencyProperty cnvProperty = PropDpEx.Register<Canvas?, EllipseRotateBehavior>(nameof(cnv));
        public Canvas? cnv { get => (Canvas?)GetValue(cnvProperty); set => SetValue(cnvProperty, value); }
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<FrameworkElement, EllipseRotateBehavior>(nameof(Host));
        public FrameworkElement? Host { get => (FrameworkElement?)GetValue(HostProperty); set => SetValue(HostProperty, value); }
        public static readonly DependencyProperty StartPointProperty = PropDpEx.Register<PointViewModel?, EllipseRotateBehavior>(nameof(StartPoint));
        public PointViewModel? StartPoint { get => (PointViewModel?)GetValue(StartPointProperty); set => SetValue(StartPointProperty, value); }
        public static readonly DependencyProperty StopPointProperty = PropDpEx.Register<PointViewModel?, EllipseRotateBehavior>(nameof(StopPoint));
        public PointViewModel? StopPoint { get => (PointViewModel?)GetValue(StopPointProperty); set => SetValue(StopPointProperty, value); }
        public static readonly DependencyProperty OtherStartProperty = PropDpEx.Register<PointViewModel?, EllipseRotateBehavior>(nameof(OtherStart));
        public PointViewModel? OtherStart { get => (PointViewModel?)GetValue(OtherStartProperty); set => SetValue(OtherStartProperty, value); }
        public static readonly DependencyProperty OtherStopProperty = PropDpEx.Register<PointViewModel?, EllipseRotateBehavior>(nameof(OtherStop));
        public PointViewModel? OtherStop { get => (PointViewModel?)GetValue(OtherStopProperty); set => SetValue(OtherStopProperty, value); }

        public EllipseRotateBehavior()                
            : base(HostProperty, StartPointProperty, StopPointProperty, OtherStartProperty, OtherStopProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var disp = new CompositeTrack();
            /// Отображает основную точку в нужное положение относительно принадлежащего элемента и остальных точек
            var l = new[] { StartPoint, StopPoint, OtherStart, OtherStop }
            .SelectMany(p => new IObservable<double>[] { p!.FromDependencyProperty<double>(PointViewModel.VisualXProperty).StartWith(p.VisualX), p.FromDependencyProperty<double>(PointViewModel.VisualYProperty).StartWith(p.VisualY) }).
            CombineLatest().ReplayShare();

            // l emits whenever any of the eight coordinates changes. StartWith seeds each
            // coordinate with its current value, so CombineLatest emits at once without waiting
            // for every property to change. The same l feeds both subscriptions below.
            l.SubscribeSafe(_ =>
            {
                // Only StartPoint and StopPoint place the element. For example, (40,10) and
                // (80,30) give left 60 and top 20. The element's top-left corner, not its middle,
                // goes to that spot.
                var c = new Point((StartPoint!.VisualX + StopPoint!.VisualX) / 2, (StartPoint!.VisualY + StopPoint!.VisualY) / 2);
                Canvas.SetLeft(AssociatedObject, c.X);
                Canvas.SetTop(AssociatedObject, c.Y);
                
            }, e =>
            {
                System.Console.WriteLine(e);
            }, disp);
            /// Подписывается на основные и дополнительные точки
            l
                .Take(1).SubscribeSafe(_ =>
                {
                    // This runs once, after the first combined values arrive, so the mouse
                    // handlers are attached a single time rather than on every point change.
                    var moveDisp = disp.AddNew(new SerialTrack());//отдельный карман для подписки на перемещение мыши
                    AssociatedObject.ObserveIsMouseCapturedChanged().SubscribeSafe(c =>
                    {
                        // Clearing the slot drops the move subscription from any earlier capture,
                        // so only one rotation runs at a time and none runs after capture is lost.
                        moveDisp.Disposable = null;
                        if (Mouse.Captured == AssociatedObject)
                        {
                        /// Берем начальные позиции точек
                        var initStart = new Point(StartPoint!.VisualX, StartPoint.VisualY);
                            // The positions are snapshotted at capture time. Every move rotates
                            // these snapshots, not the current values, so the angle is measured
                            // from the press and rounding does not build up across moves.
                            var initStop = new Point(StopPoint!.VisualX, StopPoint!.VisualY);
                            var otherStart = new Point(OtherStart!.VisualX, OtherStart!.VisualY);
                            var otherStop = new Point(OtherStop!.VisualX, OtherStop!.VisualY);

                            var c1 = new Point((initStart.X + initStop.X) / 2, (initStart.Y + initStop.Y) / 2);
                            var c2 = new Point((otherStart.X + otherStop.X) / 2, (otherStart.Y + otherStop.Y) / 2);
                            // The pivot is the mean of the two pair midpoints. For example,
                            // midpoints (100,80) and (100,120) give a pivot of (100,100).
                            var initCenter = new Point((c1.X + c2.X) / 2, (c1.Y + c2.Y) / 2);

                        /// Базовый вектор, от него будем отсчитывать угол
                        var mp1Init = Mouse.GetPosition(Host);
                            // This is the direction from the pivot to the pointer at the press.
                            // Normalizing keeps only the direction, so how far the pointer is from
                            // the pivot does not affect the angle.
                            var initDirect = new Vector(mp1Init.X - initCenter.X, mp1Init.Y - initCenter.Y);
                            initDirect.Normalize();
                        /// Подписка на перемещение мыши
                        moveDisp.Disposable = AssociatedObject.ObserveMouseMove()
                                .Subscribe(mm =>
                                {
                                    var mpos = Mouse.GetPosition(Host);
                                    var mmVect = new Vector(mpos.X - initCenter.X, mpos.Y - initCenter.Y);
                                    mmVect.Normalize();
                                    // AngleBetween returns a signed angle in degrees from the
                                    // press direction to the current one. For example, with the
                                    // pivot at (100,100), a press at (150,100) gives (1,0). A
                                    // pointer at (100,150) then gives (0,1) and an angle of +90.
                                    var dAngle = Vector.AngleBetween(initDirect, mmVect);
                                    var transf = new RotateTransform(dAngle ) { CenterX = initCenter.X, CenterY = initCenter.Y};
                                    transf.Freeze();
                                    // Each snapshot is turned about the pivot. With +90, initStart
                                    // (120,100) becomes (100,120). Because Y grows downward, that
                                    // is a clockwise quarter turn on screen.
                                    var newStart = transf.Value.Transform(initStart);
                                    var newStop = transf.Value.Transform(initStop);
                                    var newOtherStart = transf.Value.Transform(otherStart);
                                    var newOtherStop = transf.Value.Transform(otherStop);
                                    // Host's size is read again on each move and passed with every
                                    // new position.
                                    var size = new Size(Host!.ActualWidth, Host.ActualHeight);
                                    StartPoint!.SetPosition(newStart, size);
                                    StopPoint.SetPosition(newStop, size);
                                    OtherStart!.SetPosition(newOtherStart, size);
                                    OtherStop.SetPosition(newOtherStop, size);
                                }, e =>
                                {
                                    System.Console.WriteLine(e);
                                });

                        }

                    }, e =>
                    {
                        System.Console.WriteLine(e);
                    }, disp);


                    // The press and release handlers only take and give up capture. The
                    // capture-change handler above is what starts and stops the rotation.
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
                    
                }, e =>
                {
                    System.Console.WriteLine(e);
                }, disp);

            return disp;
        }
    }
}

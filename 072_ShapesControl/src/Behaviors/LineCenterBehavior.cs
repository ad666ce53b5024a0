/*
 * Places a label-like element next to a shape described by a collection of points, inside Host.
 * The X and Y of every point are combined with the size streams of the element and of Host, and
 * each emission recomputes the position. When Bottom is set, the element goes just under the
 * lowest point and is kept inside Host's bounds. Otherwise it is centered on the points' average
 * and only its horizontal position is clamped. Bottom is read on each recomputation.
 */
using Ixnotro.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilsCommon;
using UtilsWpf;
using UtilsDisposables;
using ShapesControl.ViewModels;

namespace ShapesControl.Behaviors
{
    /// <summary>
    /// Позиционирует элемент под нижней точкой фигуры или в её геометрическом центре
    /// </summary>
    class LineCenterBehavior: ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty HostProperty = PropDpEx.Register<FrameworkElement, LineCenterBehavior>(nameof(Host));
        public FrameworkElement? Host { get => (FrameworkElement?)GetValue(HostProperty); set => SetValue(HostProperty, value); }
        public static readonly DependencyProperty PointsProperty = PropDpEx.Register<Collection<PointViewModel>, LineCenterBehavior>(nameof(Points));
        public Collection<PointViewModel> Points { get => (Collection<PointViewModel>)GetValue(PointsProperty); set => SetValue(PointsProperty, value); }
        public static readonly DependencyProperty BottomProperty = PropDpEx.Register<bool, LineCenterBehavior>(nameof(Bottom), true);
        public bool Bottom { get => (bool)GetValue(BottomProperty); set => SetValue(BottomProperty, value); }

        public LineCenterBehavior()
            : base(PointsProperty, HostProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var disp = new CompositeTrack();

            // Both inner and host emit once at the start and then on every size change, but only
            // while the size is non-zero. Positioning therefore waits until both elements have
            // been laid out and is redone when either one is resized.
            var inner = AssociatedObject.ObserveSizeChanged()
                .Select(_ => Unit.Default, e =>
                {
                    System.Console.WriteLine(e);
                }).StartWith(Unit.Default).Where(_ => AssociatedObject.ActualWidth > 0 && AssociatedObject.ActualHeight > 0);

            var host = Host.ObserveSizeChanged()
               .Select(_ => Unit.Default, e =>
               {
                   System.Console.WriteLine(e);
               }).StartWith(Unit.Default).Where(_ => Host.ActualWidth > 0 && Host.ActualHeight > 0);

            // The stream covers the points that Points holds when RunAction runs. It is combined
            // with the two size streams and emits whenever any coordinate or size changes.
            var l = Points!
            .SelectMany(p => new IObservable<double>[] { p!.FromDependencyProperty<double>(PointViewModel.VisualXProperty).StartWith(p!.VisualX), p!.FromDependencyProperty<double>(PointViewModel.VisualYProperty).StartWith(p!.VisualY) }).
            CombineLatest().CombineLatest(inner, host, (p, _, __) => p);

            /// При изменении любой из связанных переменных позиционируется относительно точек фигуры
            l
                .SubscribeSafe(_ =>
                {
                    var halfWidth = AssociatedObject.ActualWidth / 2;
                    var halfHeight = AssociatedObject.ActualHeight / 2;
                    var c = Points!.Count();

                    var sumX = Points!.Aggregate(0d, (it, p) => p!.VisualX + it);
                    var sumY = Points!.Aggregate(0d, (md, p) => p!.VisualY + md);
                    // Y grows downward, so the largest VisualY is the lowest point on screen.
                    // Among equal values, the last one in Points order is chosen.
                    var maxYPoint = Points!.OrderBy(i => i.VisualY).Last();

                    // center is the top-left corner that would put the element's middle on the
                    // centroid. For example, points (0,0), (100,0) and (50,90) with a 40x20
                    // element give a centroid of (50,30) and a center of (30,20).
                    var center = new Point(sumX / c - halfWidth, sumY / c - halfHeight);

                    if (Bottom)
                    {
                        // By default the element is centered horizontally under the lowest point,
                        // 5 units below it. In the example, the lowest point (50,90) gives x 30
                        // and y 95.
                        double x = maxYPoint.VisualX - halfWidth, y = maxYPoint.VisualY + 5;
                        /// Если элемент выходит за нижнюю границу хоста, он прижимается к ней и ставится сбоку от точки
                        if (y + AssociatedObject.ActualHeight > Host!.ActualHeight)
                        {
                            // If Host is 100 high, 95+20 overshoots by 15, so y moves up to 80.
                            // The element is then put beside the point instead: at x 55 on the
                            // right, unless that would pass Host's right edge.
                            var delta = Host.ActualHeight - (y + AssociatedObject.ActualHeight);
                            if (delta < 0)
                                y = y + delta;
                            /// справа от точки, а если не помещается по X — слева
                            if (maxYPoint.VisualX + AssociatedObject.ActualWidth + 5 > Host.ActualWidth)
                                x = maxYPoint.VisualX - AssociatedObject.ActualWidth - 5;
                            else
                                x = maxYPoint.VisualX + 5;
                        }
                        else
                        {
                            // Otherwise x is clamped into Host's width. It is held at the left
                            // edge first, then pulled back so the element's right edge does not
                            // pass Host's.
                            if (x < 0)
                                x = 0;
                            if (x + AssociatedObject.ActualWidth > Host.ActualWidth)
                            {
                                var delta = Host.ActualWidth - (x + AssociatedObject.ActualWidth);

                                if (delta < 0)
                                    x = x + delta;
                            }
                        }

                        Canvas.SetLeft(AssociatedObject, x);
                        Canvas.SetTop(AssociatedObject, y);
                    }
                    else
                    {
                        // Adding halfHeight back puts the element's top 4 units below the centroid
                        // (y 34 in the example), with the element centered horizontally on it.
                        // Only x is clamped in this branch.
                        double x = center.X, y = center.Y + halfHeight + 4;
                        if (x < 0)
                            x = 0;
                        if (x + AssociatedObject.ActualWidth > Host.ActualWidth)
                            x = Host.ActualWidth - AssociatedObject.ActualWidth;

                        Canvas.SetLeft(AssociatedObject, x);
                        Canvas.SetTop(AssociatedObject, y);
                    }




                }, e =>
                {
                    System.Console.WriteLine(e);
                }, disp);
            return disp;
        }
    }
}

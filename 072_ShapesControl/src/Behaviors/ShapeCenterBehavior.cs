/*
 * Keeps the attached element centered on the average of the points in Points. Replacements of
 * Points are combined with the element's size changes. Each emission recomputes the centroid,
 * subtracts half the element's size and sets the element's Canvas left and top.
 */
using Ixnotro.Common;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilsCommon;
using UtilsWpf;
using UtilsDisposables;
using ShapesControl.ViewModels;
using System.Windows.Media;

namespace ShapesControl.Behaviors
{
    /// <summary>
    /// Позиционирует элемент в геометрический центр фигуры
    /// </summary>
    class ShapeCenterBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty PointsProperty = PropDpEx.Register<PointCollection, ShapeCenterBehavior>(nameof(Points));
        public PointCollection? Points { get => (PointCollection?)GetValue(PointsProperty); set => SetValue(PointsProperty, value); }

        public ShapeCenterBehavior()
            : base(PointsProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var disp = new CompositeTrack();

            var inner = AssociatedObject.ObserveSizeChanged()
                .Select(_ => Unit.Default, e =>
                {
                    System.Console.WriteLine(e);
                }).StartWith(Unit.Default);


            // StartWith seeds both streams, so the first placement happens at once. That placement
            // may use a zero size before layout, and the SizeChanged that follows places the
            // element again.
            this.FromDependencyProperty<PointCollection>(PointsProperty)
                .Select(_=>Points)
                .StartWith(Points!)
                .CombineLatest(inner, (p, _) => p!)
                .SubscribeSafe( pts =>
            {
                var halfWidth = AssociatedObject.ActualWidth / 2;
                var halfHeight = AssociatedObject.ActualHeight / 2;
                var c = pts.Count();

                var sumX = pts.Aggregate(0d, (a, p) => p.X + a);
                var sumY = pts.Aggregate(0d, (a, p) => p.Y + a);

                // For example, points (0,0), (60,0) and (0,30) give a centroid of (20,10), so a
                // 10x10 element gets left 15 and top 5.
                var center = new Point(sumX / c - halfWidth, sumY / c - halfHeight);

                Canvas.SetLeft(AssociatedObject, center.X);
                Canvas.SetTop(AssociatedObject, center.Y);

            }, e =>
            {
            }, disp);

            return disp;
        }
    }


}

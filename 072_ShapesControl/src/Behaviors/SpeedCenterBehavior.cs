/*
 * Places the associated element on its Canvas relative to a point collection. The position is
 * recomputed whenever the Points property changes or the element is resized, and both streams
 * start with a value so the first position is set immediately.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsDisposables;
using UtilsWpf;
namespace ShapesControl.Behaviors
{
    class SpeedCenterBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty PointsProperty = PropDpEx.Register(nameof(Points));
        public PointCollection Points { get { return (PointCollection)GetValue(PointsProperty); } set { SetValue(PointsProperty, value); } }
        public SpeedCenterBehavior() : base(PointsProperty) { }

        protected override IDisposable RunAction()
        {

            var c = new CompositeTrack();
            var size = AssociatedObject.ObserveSizeChanged()
                .Select(_ => Unit.Default, e =>
                {
                    Console.WriteLine(e);
                })
                .StartWith(Unit.Default);
            this.FromDependencyProperty<PointCollection>(PointsProperty)
                .Select(_ => Points)
                .StartWith(Points)
                  .CombineLatest(size, (p, _) => p)
                .Subscribe(pts =>
                {
                    // Left centres the element on the mean X, and top puts its bottom edge at the
                    // mean Y of the two topmost points. Points (0,10),(100,20),(50,80) with a
                    // 20×10 element give left 150/3−10=40 and top (10+20)/2−10=5.
                    var averageX = pts.Aggregate(0.0, (a, p) => p.X + a) / pts.Count() - AssociatedObject.ActualWidth / 2;
                    var o = pts.OrderBy(i => i.Y).ToArray();
                    var averageY = o.Take(2).Aggregate(0.0, (a, p) => a + p.Y) / 2 - AssociatedObject.ActualHeight;
                    Canvas.SetLeft(AssociatedObject, averageX);
                    Canvas.SetTop(AssociatedObject, averageY);
                }, e => { }, c);
            return c;
        }

    }
}

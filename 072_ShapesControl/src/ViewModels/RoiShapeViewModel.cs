/*
 * Polygon shapes keep an observable list of PointViewModels. They push a snapshot array of it
 * through a one-item replay subject after construction, after each AddPoint and after each
 * RemovePoint call, so a late subscriber still gets the current outline. Each point is created
 * with RemovePoint as its callback, so PointViewModel.Remove routes back here. The ROI and zone
 * subclasses differ only by type and both use shadow opacity 0.2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;


namespace ShapesControl.ViewModels
{
    public abstract class PolygonShapeViewModel : ShapeViewModel, IPointsShape
    {
        public static readonly DependencyProperty ShadowOpacityProperty = PropDpEx.Register("ShadowOpacity");

        public FastObservableCollection<PointViewModel> Points { get; } = new FastObservableCollection<PointViewModel>();

        public double ShadowOpacity
        {
            get { return (double) GetValue(ShadowOpacityProperty); }
            set { SetValue(ShadowOpacityProperty, value); }
        }

        public IObservable<PointViewModel[]> ObservePointsChanhed
        {
            get { return _subjCollectionChanged; }
        }

        private readonly ISubject<PointViewModel[]> _subjCollectionChanged = new ReplaySubject<PointViewModel[]>(1);
        
        protected PolygonShapeViewModel(Point[] points, string name, double shadowOpacity, ICommand selectCommand):base(name, selectCommand)
        {
            ShadowOpacity = shadowOpacity;

            Points.AddRange(points.Select(p => new PointViewModel(p, RemovePoint)));
            _subjCollectionChanged.OnNext(Points.ToArray());
        }

        public void AddPoint(Point pos, PointViewModel after)
        {
            var newPoint = new PointViewModel(pos, RemovePoint);

            // Rebuilds the list with newPoint right after the matching instance: for A, B, C with
            // after B, the result is A, B, newPoint, C. If after is not in the list, newPoint is
            // dropped and the snapshot equals the old list.
            PointViewModel[] newCol = Points
                .Select(p => p == after ? new PointViewModel[] {p, newPoint} : new PointViewModel[] {p})
                .SelectMany(i => i).ToArray();

            Points.ReplaceCollection(newCol);
            _subjCollectionChanged.OnNext(newCol);
        }

        public void RemovePoint(PointViewModel point)
        {
            // A polygon keeps at least three points: with three, nothing is removed, but the
            // snapshot is still sent.
            if(Points.Count() > 3)
            {
                Points.Remove(point);
            }
            _subjCollectionChanged.OnNext(Points.ToArray());

        }
    }

    public class RoiShapeViewModel : PolygonShapeViewModel
    {
        public RoiShapeViewModel(Point[] points, string name, ICommand selectCommand ) : base(points, name, 0.2, selectCommand)
        {
        }
    }

    public class ZoneShapeViewModel : PolygonShapeViewModel
    {
        public ZoneShapeViewModel(Point[] points, string name, ICommand selectCommand ) : base(points, name, 0.2, selectCommand)
        {
        }
    }
}

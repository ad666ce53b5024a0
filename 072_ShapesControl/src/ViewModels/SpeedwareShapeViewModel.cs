/*
 * Builds a speed zone from two tripwires and a distance. Its Points holds the tripwires' own point
 * instances, so moving a tripwire endpoint also moves the zone's outline. Enable and Select are
 * passed on to both lines. Points are pushed as a snapshot once, at construction, through a
 * one-item replay subject.
 */
using System;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace ShapesControl.ViewModels
{
    public class SpeedwareShapeViewModel : ShapeViewModel, IPointsShape
    {
        public static readonly DependencyProperty DistanceProperty      = PropDpEx.Register("Distance");
        public static readonly DependencyProperty ShadowOpacityProperty = PropDpEx.Register("ShadowOpacity");

        public FastObservableCollection<PointViewModel> Points { get; } = new FastObservableCollection<PointViewModel>();

        public double Distance
        {
            get { return (double) GetValue(DistanceProperty); }
            protected set { SetValue(DistanceProperty, value); }
        }

        public TripwireShapeViewModel Line0 { get; }
        public TripwireShapeViewModel Line1 { get; }

        public double ShadowOpacity
        {
            get { return (double) GetValue(ShadowOpacityProperty); }
            set { SetValue(ShadowOpacityProperty, value); }
        }

        public IObservable<PointViewModel[]> ObservePointsChanhed
        {
            get { return _subjCollectionChanged; }
        }

        public IObservable<bool> ObserveUseMetric { get; }

        private readonly ISubject<PointViewModel[]> _subjCollectionChanged = new ReplaySubject<PointViewModel[]>(1);
        
        public SpeedwareShapeViewModel(TripwireShapeViewModel line0, TripwireShapeViewModel line1, double distance, string name, IObservable<bool> obsUseMetric, ICommand selectCommand) 
            :base(name, selectCommand)
        {
            // Passed through unchanged; nothing here subscribes to it.
            ObserveUseMetric = obsUseMetric;

            ShadowOpacity     = 0.2;

            Line0 = line0;
            Line1 = line1;
            Distance = distance;

            // Line0 is added start to stop and line1 stop to start, so the order goes along line0
            // and back along line1, closing the outline as one loop.
            Points.Add(line0.StartPoint);
            Points.Add(line0.StopPoint);
            Points.Add(line1.StopPoint);
            Points.Add(line1.StartPoint);

            _subjCollectionChanged.OnNext(Points.ToArray());
        }

        /// <summary>
        /// Base first, then both lines, so the zone and its two tripwires end in the same state.
        /// </summary>
        public override void Enable(bool enable)
        {
            base.Enable(enable);
            Line0.Enable(enable);
            Line1.Enable(enable);
        }

        public override void Select(bool select)
        {
            base.Select(select);
            Line0.Select(select);
            Line1.Select(select);
        }

        public void SetDistance(double d)
        {
            Distance = d;
        }
    }
}

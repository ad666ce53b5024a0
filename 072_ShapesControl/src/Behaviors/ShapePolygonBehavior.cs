/*
 * Keeps a ShapePolygon's Points in step with a point-collection view model. Each time the
 * collection changes, and once at start, the listeners on the previous point list are replaced by
 * ones on VisualX and VisualY of every current point. Any change to those coordinates rebuilds the
 * whole PointCollection from the visual coordinates of all points.
 */
using Loggers;
using ShapesControl.Controls;
using ShapesControl.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using UtilsDisposables;
using UtilsWpf;

namespace ShapesControl.Behaviors
{
    internal class ShapePolygonBehavior : ReloadBehavior<ShapePolygon>
    {

        public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
        public FrameworkElement Host { get => (FrameworkElement)GetValue(HostProperty); set => SetValue(HostProperty, value); }

        public static readonly DependencyProperty PolygonVMProperty = PropDpEx.Register(nameof(PolygonVM));
        public IPointsShape PolygonVM { get => (IPointsShape)GetValue(PolygonVMProperty); set => SetValue(PolygonVMProperty, value); }


        public ShapePolygonBehavior() : base(HostProperty, PolygonVMProperty)
        {

        }

        protected override IDisposable RunAction()
        {
            CompositeTrack disp = new CompositeTrack();

            //Отображение точек полигона
            SerialTrack changes = disp.AddNew(new SerialTrack());
            PolygonVM.Points
                .ObserveCollectionChanged()
                .Select(_ => PolygonVM.Points)
                .StartWith(PolygonVM.Points)
                .Subscribe(pts =>
                {
                    // Clearing the slot first and then assigning it swaps the listeners on the
                    // previous point list for ones on the current list.
                    changes.Disposable = null;
                    // StartWith gives each coordinate stream an immediate value, so the shape is
                    // drawn at once. For a triangle, the six start values alone rebuild the
                    // collection six times. With an empty collection, Merge emits nothing and the
                    // shape's points are left as they were.
                    changes.Disposable = pts
                            .Select(i => new IObservable<double>[]
                                {
                                    i
                                        .FromDependencyProperty<double>(PointViewModel.VisualXProperty)
                                        .StartWith(i.VisualX),
                                    i
                                        .FromDependencyProperty<double>(PointViewModel.VisualYProperty)
                                        .StartWith(i.VisualY)
                                }
                            )
                            .SelectMany(i => i)
                            .Merge()
                            .Subscribe(_ =>
                            {
                                Point[] points = pts.Select(i => new Point(i.VisualX, i.VisualY)).ToArray();
                                AssociatedObject.SetValue(ShapePolygon.PointsProperty, new PointCollection(points));
                            },
                            e => LoggerEx.Log(e));
                },
                    e => LoggerEx.Log(e)
                    , disp);

            return disp;
        }
    }
}

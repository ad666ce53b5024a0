/*
 * Darkens a Grid everywhere except inside a polygon by setting its Background. Each time
 * EnabledPoints is assigned, and once at start, the first entry whose Enabled is true is taken.
 * Its Points outline a figure that is cut out of a rectangle the size of the grid, and the rest is
 * filled with black at ShadowOpacity. With no list, or no enabled entry, the background becomes
 * transparent.
 */
using Loggers;
using ShapesControl.Controls;
using ShapesControl.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsWpf;

namespace ShapesControl.Behaviors
{
    internal class ShapePolygonShadowBehavior : ReloadBehavior<Grid>
    {
        public static readonly DependencyProperty EnabledPointsProperty = PropDpEx.Register(nameof(EnabledPoints));
        public List<EnabledPoints> EnabledPoints { get => (List<EnabledPoints>)GetValue(EnabledPointsProperty); set => SetValue(EnabledPointsProperty, value); }

        public static readonly DependencyProperty ShadowOpacityProperty = PropDpEx.Register(nameof(ShadowOpacity));
        public double ShadowOpacity { get => (double)GetValue(ShadowOpacityProperty); set => SetValue(ShadowOpacityProperty, value); }

        protected override IDisposable RunAction()
        {
            return this
                .FromDependencyProperty<List<EnabledPoints>>(EnabledPointsProperty)
                .StartWith(EnabledPoints)
                .Subscribe(i =>
                {
                    var item = i?.FirstOrDefault(it => it.Enabled);
                    if (item == null)
                    {
                        AssociatedObject.Background = Brushes.Transparent;
                        return;
                    }
                    var points = i
                                .FirstOrDefault(it => it.Enabled)
                                .Points;

                    GeometryDrawing geometry = new GeometryDrawing();
                    // Alpha scales the opacity to a byte: a ShadowOpacity of 0.5 gives 255 × 0.5 =
                    // 127.5, which the cast truncates to 127.
                    geometry.Brush = new SolidColorBrush(new Color()
                    {
                        A = (byte)(255 * ShadowOpacity),
                        R = 0,
                        G = 0,
                        B = 0
                    });

                    // The grid's ActualWidth and ActualHeight, like ShadowOpacity, are read only
                    // when EnabledPoints is assigned. Later resizes or opacity changes show only
                    // after the next assignment.
                    var rectangleGeometry = new RectangleGeometry(new Rect(new Point(0, 0), new Point(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight)));
                    rectangleGeometry.Freeze();

                    var startPoint = points.First();
                    var bezierSegments = points.Skip(1).Select(pv => 
                    {
                        LineSegment pathSegment = new LineSegment(pv, true);
                        pathSegment.Freeze();
                        return pathSegment;
                    });
                    // The closed figure starts at the first point and draws straight lines through
                    // the rest. Exclude then removes its interior from the rectangle, leaving a
                    // clear hole in the shadow.
                    PathFigure pathFigure = new PathFigure(startPoint, bezierSegments, true);
                    pathFigure.Freeze();

                    PathGeometry pathGeometry = new PathGeometry(new PathFigure[] { pathFigure });
                    CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Exclude, rectangleGeometry, pathGeometry);
                    combinedGeometry.Freeze();

                    geometry.Geometry = combinedGeometry;
                    // Freezing makes the drawing unmodifiable, so WPF does not track it for
                    // changes once it is set as the background.
                    geometry.Freeze();

                    DrawingBrush drawing = new DrawingBrush(geometry);
                    drawing.Freeze();

                    AssociatedObject.Background = drawing;
                },
                e => LoggerEx.Log(e));
        }

    }
}

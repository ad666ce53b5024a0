/*
 * A line shape with just two endpoints. Its points get no remove callback, so
 * PointViewModel.Remove does nothing for them, and HasDirections stays false.
 */
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace ShapesControl.ViewModels
{
    public class MarkerShapeViewModel : LineShapeViewModel
    {
        public MarkerShapeViewModel(Point start, Point stop, string name, ICommand selectCommand) : base(name, selectCommand)
        {
            StartPoint = new PointViewModel(start);
            StopPoint  = new PointViewModel(stop);

            Points.Add(StartPoint);
            Points.Add(StopPoint);
        }
    }
}

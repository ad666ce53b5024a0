/*
 * A directed line: it sets HasDirections, keeps its Direction, which SetDirection can change
 * later, and builds its endpoints without a remove callback.
 */
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace ShapesControl.ViewModels
{
    public class TripwireShapeViewModel : LineShapeViewModel
    {
        public TripwireShapeViewModel(Point start, Point stop, Directions direction, string name, ICommand selectCommand):base(name, selectCommand)
        {
            StartPoint     = new PointViewModel(start);
            StopPoint      = new PointViewModel(stop);
            Direction      = direction;
            HasDirections  = true;

            Points.Add(StartPoint);
            Points.Add(StopPoint);
        }

        public void SetDirection(Directions dir)
        {
            Direction = dir;
        }
    }
}

/*
 * Abstract base for two-point line shapes, holding a direction and the start and stop points as
 * dependency properties, plus a plain Points list. Subclass constructors set the endpoints and add
 * the same instances to Points, so both views refer to one pair of objects.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace ShapesControl.ViewModels
{
    public abstract class LineShapeViewModel : ShapeViewModel
    {
        public static readonly     DependencyProperty DirectionProperty   = PropDpEx.Register("Direction");
        public static readonly     DependencyProperty StartPointProperty   = PropDpEx.Register("StartPoint");
        public static readonly     DependencyProperty StopPointProperty   = PropDpEx.Register("StopPoint");

        /// <summary>
        /// Stays false unless a subclass sets it; the tripwire subclass sets it true.
        /// </summary>
        public bool HasDirections { get; protected set; }

        public Collection<PointViewModel> Points { get; } = new Collection<PointViewModel>();

        public Directions Direction
        {
            get { return (Directions) GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public PointViewModel StartPoint
        {
            get { return (PointViewModel) GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        public PointViewModel StopPoint
        {
            get { return (PointViewModel) GetValue(StopPointProperty); }
            set { SetValue(StopPointProperty, value); }
        }

        protected LineShapeViewModel(string name, ICommand selectCommand):base(name, selectCommand)
        {
        }
    }
}

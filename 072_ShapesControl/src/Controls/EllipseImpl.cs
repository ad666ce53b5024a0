/*
 * Declares look-less WPF controls whose only state is dependency properties, each registered
 * through PropDpEx.Register under the name of its CLR wrapper. The wrappers only cast GetValue and
 * forward to SetValue, so bindings and styles act on the registered properties.
 */
using System.Windows;
using System.Windows.Controls;
using ShapesControl.ViewModels;
using UtilsWpf;

namespace ShapesControl.Controls
{
    class DirectionTriangle :Control
    {
	    public static readonly DependencyProperty DirectionProperty   = PropDpEx.Register("Direction");

	    public Directions Direction
        {
            get { return (Directions) GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }
    }

    /// <summary>
    /// Adds no members; it differs from DirectionTriangle only by its type.
    /// </summary>
    class DirectionSpeedTriangle : DirectionTriangle
    {
        
    }

    class FigureLine : Control
    {
	    public static readonly DependencyProperty BottomProperty      = PropDpEx.Register("Bottom");
	    public static readonly DependencyProperty StrokeWidthProperty = PropDpEx.Register("StrokeWidth");

	    public bool Bottom
        {
            get { return (bool) GetValue(BottomProperty); }
            set { SetValue(BottomProperty, value); }
        }

        public double StrokeWidth
        {
            get { return (double) GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }
    }
}

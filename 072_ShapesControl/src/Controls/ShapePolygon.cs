/*
 * Declares a control without drawing code that carries a point list, a stroke width and a Hidable
 * flag as dependency properties for a template to draw from; ShapeSpeedPolygon derives from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsWpf;

namespace ShapesControl.Controls {
    internal class ShapePolygon : Control {
        #region Public Properties

        public bool Hidable {
            get => (bool) GetValue (HidableProperty);
            set => SetValue (HidableProperty, value);
        }

        public PointCollection Points {
            get => (PointCollection) GetValue (PointsProperty);
            set => SetValue (PointsProperty, value);
        }

        public double StrokeWidth {
            get => (double) GetValue (StrokeWidthProperty);
            set => SetValue (StrokeWidthProperty, value);
        }

        #endregion

        #region Public property

        public static readonly DependencyProperty HidableProperty =
            PropDpEx.Register<bool> (nameof (Hidable));

        /// <summary>
        /// Each key is registered under its wrapper's name through nameof, and the wrappers above
        /// only forward to GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            PropDpEx.Register<PointCollection> (nameof (Points));

        public static readonly DependencyProperty StrokeWidthProperty =
            PropDpEx.Register<double> (nameof (StrokeWidth));

        #endregion
    }
}

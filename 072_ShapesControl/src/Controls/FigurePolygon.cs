/*
 * Declares a control with no drawing code of its own that exposes a stroke width and a Hidable
 * flag as dependency properties for a template or style to bind to.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace ShapesControl.Controls {
    internal class FigurePolygon : Control {
        #region Public Properties

        public double StrokeWidth {
            get => (double) GetValue (StrokeWidthProperty);
            set => SetValue (StrokeWidthProperty, value);
        }

        public bool Hidable {
            get => (bool) GetValue (HidableProperty);
            set => SetValue (HidableProperty, value);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Registered under the CLR property names via nameof, so the keys and wrappers keep
        /// matching names.
        /// </summary>
        public static readonly DependencyProperty StrokeWidthProperty =
            PropDpEx.Register<double> (nameof (StrokeWidth));

        public static readonly DependencyProperty HidableProperty =
            PropDpEx.Register<bool> (nameof (Hidable));

        #endregion
    }
}

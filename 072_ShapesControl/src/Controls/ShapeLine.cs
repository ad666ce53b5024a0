/*
 * Declares a control without drawing code that exposes a Bottom flag and a stroke width as
 * dependency properties for a template to bind to.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace ShapesControl.Controls {
    internal class ShapeLine : Control {
        #region Public Properties

        public bool Bottom {
            get => (bool) GetValue (BottomProperty);
            set => SetValue (BottomProperty, value);
        }

        public double StrokeWidth {
            get => (double) GetValue (StrokeWidthProperty);
            set => SetValue (StrokeWidthProperty, value);
        }

        #endregion

        #region Public property

        /// <summary>
        /// Both keys are registered under their CLR property names via nameof; the wrappers above
        /// read and write through them.
        /// </summary>
        public static readonly DependencyProperty BottomProperty =
            PropDpEx.Register<bool> (nameof (Bottom));

        public static readonly DependencyProperty StrokeWidthProperty =
            PropDpEx.Register<double> (nameof (StrokeWidth));

        #endregion
    }
}

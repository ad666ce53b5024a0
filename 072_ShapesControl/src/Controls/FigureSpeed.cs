/*
 * Declares a control without drawing code whose only added state is a StrokeWidth dependency
 * property, registered by name through nameof for a template to bind to.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace ShapesControl.Controls {
    internal class FigureSpeed : Control {
        #region Public Properties

        public double StrokeWidth {
            get => (double) GetValue (StrokeWidthProperty);
            set => SetValue (StrokeWidthProperty, value);
        }

        #endregion

        #region Fields

        public static readonly DependencyProperty StrokeWidthProperty =
            PropDpEx.Register<double> (nameof (StrokeWidth));

        #endregion
    }
}

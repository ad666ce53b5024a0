/*
 * Declares a control without drawing code whose only added state is a Visible flag held in a
 * dependency property, so a template or binding can read and set it.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace ShapesControl.Controls {
    internal class LayerControl : Control {
        #region Public Properties

        public bool Visible {
            get => (bool) GetValue (VisibleProperty);
            set => SetValue (VisibleProperty, value);
        }

        #endregion

        #region Fields

        public static readonly DependencyProperty VisibleProperty =
            PropDpEx.Register<bool> (nameof (Visible));

        #endregion
    }
}

/*
 * Declares a control type with no members beyond those of Control.
 */
using System.Windows.Controls;

namespace ShapesControl.Controls {
    internal class RotatePoint : Control {
    }
}

/*
 * Declares a public control type with no members beyond Control.
 */
using System.Windows.Controls;

namespace ShapesControl.Controls {
    public class ShapesHost : Control {
    }
}

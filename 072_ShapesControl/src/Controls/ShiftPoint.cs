using System.Windows.Controls;

namespace ShapesControl.Controls {
    /// <summary>
    /// Точка для изменения формы фигуры геофенса
    /// </summary>
    internal class ShiftPoint : Control {
    }
}

using System;
using System.Windows;

namespace Ixnotro.Common.Ui.Control
{
  /// <summary>
  /// The window every dialog of the product is shown in. Close(result) hands a result to whoever
  /// waits for the dialog: ShowModal reads it after ShowDialog returns true, and non-modal callers
  /// read Result once the window has closed.
  /// </summary>
  public class DialogWindow : Window
  {
    private bool _isModal;
    private Point? _nullPoint;

    /// <summary>
    /// Null until the dialog is closed through Close(result).
    /// </summary>
    public object Result { get; private set; }

    public new bool? ShowDialog()
    {
      _isModal = true;
      try
      {
        return base.ShowDialog();
      }
      finally
      {
        _isModal = false;
      }
    }

    /// <summary>
    /// A modal dialog closes with DialogResult true, so ShowDialog reports that a result exists.
    /// </summary>
    public void Close(object result)
    {
      Result = result;
      if (_isModal)
        DialogResult = true;
      else
        Close();
    }

    /// <summary>
    /// The screen point of the native parent's client origin. A dialog attached to that parent
    /// takes coordinates relative to it, so its computed screen position is shifted back by this
    /// point once it is shown.
    /// </summary>
    public void SetNullPoint(int x, int y)
    {
      _nullPoint = new Point(x, y);
    }

    protected override void OnContentRendered(EventArgs e)
    {
      base.OnContentRendered(e);
      if (_nullPoint == null)
        return;
      Left -= _nullPoint.Value.X;
      Top -= _nullPoint.Value.Y;
      _nullPoint = null;
    }
  }
}

using System;
using System.Windows;
using Ixnotro.Common.Ui.Control;
using UtilsCommon;

namespace Ixnotro.Common.Ui.Interfaces
{
  /// <summary>
  /// Places views and dialogs either in a host window or under a native parent window handle.
  /// </summary>
  public interface IContentPresenter
  {
    /// <summary>
    /// Disposing the result ends the view; each implementation decides what that means.
    /// </summary>
    IDisposable ShowView(FrameworkElement view);
    void Show(DialogWindow dlg, bool useOwner, bool showIcon = false);
    void Close(DialogWindow dlg, object result = null);
    T ShowModal<T>(DialogWindow dlg);
    /// <summary>
    /// Native handle of the window that owns the dialogs, zero when there is none.
    /// </summary>
    long Owner { get; }
  }
}

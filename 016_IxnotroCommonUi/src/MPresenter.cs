/*
 * Presents dialogs for a native parent window known only by its handle. Show and ShowModal
 * re-parent the dialog's native window under that handle and keep it topmost, and closing
 * reactivates the parent. ShowView does nothing and returns Disposable.Empty. A dialog opened with
 * Show is passed to Close again when its Closed event fires.
 */
using System;
using System.Windows.Interop;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Ui.Types;
using UtilsWinApi;

namespace Ixnotro.Common.Ui
{
  #region

  #endregion

  public class MPresenter : IContentPresenter
  {
    private long _hwndParent;

    #region Constructor

    public MPresenter(Int64 hwndParent)
    {
      _hwndParent = hwndParent;
      Owner = hwndParent;
    }

    public Int64 Owner { get; }

    #endregion

    #region IPresenter Members

    public IDisposable ShowView(System.Windows.FrameworkElement view)
    {
      return System.Reactive.Disposables.Disposable.Empty;
    }

    public void Show(DialogWindow dlg, bool useOwner, bool showIcon = false)
    {
      var dialogHandle = new WindowInteropHelper(dlg).Handle;
      // The point (0, 0) of the parent handle is converted through ScreenUtils.PointToScreen and
      // handed to the dialog's SetNullPoint.
      var p = ScreenUtils.PointToScreen((IntPtr) _hwndParent, 0, 0);
      dlg.SetNullPoint(p.X, p.Y);
      if (useOwner)
      {
        var dlgHelper = new WindowInteropHelper(dlg);
        // EnsureHandle creates the dialog's native window before Show, so that SetParent has a
        // real handle to move under the parent. The returned value is only written to the console.
        var hParentW = Win32API.SetParent(dlgHelper.EnsureHandle(), (IntPtr) _hwndParent);
        Console.WriteLine($"SET PARENT              {hParentW}");
        dlg.Topmost = true;
      }

      dlg.ShowInTaskbar = showIcon;
      dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
      dlg.ShowActivated = true;
      dlg.Show();
      dlg.Closed += Dlg_Closed;
    }

    private void Dlg_Closed(object sender, EventArgs e)
    {
      Close(sender as DialogWindow);
    }

    /// <summary>
    ///   Закрыть окно
    /// </summary>
    public void Close(DialogWindow dlg, object result = null)
    {
      try
      {
        if (result == null)
          dlg.Close();
        else
          dlg.Close(result);

        // Owner is the raw handle from the constructor, so a zero or negative value skips
        // reactivation. Because this sits inside the try, the step is also skipped when closing
        // throws.
        if (Owner > 0)
          Win32API.SetActiveWindow(new IntPtr(Owner));
      }
      catch
      {
      }
    }

    /// <summary>
    ///   Показать модальное окно
    /// </summary>
    public T ShowModal<T>(DialogWindow dlg)
    {
      try
      {
        var dialogHandle = new WindowInteropHelper(dlg).EnsureHandle();
        var owner = Win32API.SetParent(dialogHandle, (IntPtr) _hwndParent);
        dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        dlg.Topmost = true;
        var res = dlg.ShowDialog();
        // Only an explicit false returns default(T). A null result from ShowDialog still goes on
        // to cast Result.
        if (res == false)
          return default;
        return (T) dlg.Result;
      }
      finally
      {
        // Unlike Close, this reactivates the parent without checking that the handle is positive.
        Win32API.SetActiveWindow(new IntPtr(_hwndParent));
      }
    }

    #endregion
  }
}

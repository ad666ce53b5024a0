/*
 * Presents WPF content and dialog windows against a given main window. ShowView swaps the content
 * of a host ContentPresenter, while Show, ShowModal and Close open or close DialogWindow instances
 * and then bring the main window back to the front. The main window's native handle is read once
 * in the constructor and exposed as Owner.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Interop;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;

namespace Ixnotro.Common.Ui
{
  #region

  #endregion

  public class CPresenter : IWindowContentPresenter
  {
    private ContentPresenter _host;

    #region Constructor

    public CPresenter(ContentPresenter host, System.Windows.Window mainWnd, System.Windows.FrameworkElement fog = null)
    {
      Fog = fog;
      Window = mainWnd;
      _host = host;
      // WindowInteropHelper.Handle is IntPtr.Zero while the main window has no native window.
      // Constructing this before that window exists leaves Owner at 0 permanently.
      Owner = (long) new WindowInteropHelper(mainWnd).Handle;
    }

    #endregion

    public System.Windows.FrameworkElement Fog { get; }

    public System.Windows.Window Window { get; }

    public long Owner { get; }

    #region IPresenter Members

    /// <summary>
    ///   Показать окно в контейнере.
    /// </summary>
    public IDisposable ShowView(System.Windows.FrameworkElement view)
    {
      // The returned disposable puts back the content captured here. Nested calls must therefore
      // be disposed in reverse order, because disposing an older one first restores content that a
      // newer call had replaced.
      var prev = _host.Content;
      _host.Content = view;
      return System.Reactive.Disposables.Disposable.Create(() => { _host.Content = prev; });
    }

    /// <summary>
    ///   Показать немодальное окно
    /// </summary>
    public void Show(DialogWindow dlg, bool useOwner, bool showIcon = false)
    {
      if (showIcon)
      {
        dlg.ShowInTaskbar = showIcon;
        var iconFile = Path.Combine(Environment.CurrentDirectory, "icon.ico");
        if (File.Exists(iconFile)) dlg.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconFile));
      }

      dlg.ShowActivated = true;
      // WPF refuses an Owner that has never been shown, so the main window becomes the owner only
      // while it is visible. Otherwise the dialog opens unowned.
      if (useOwner && Window.IsVisible)
      {
        dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        dlg.Owner = Window;
      }
      else
      {
        dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
      }

      dlg.Show();
      dlg.Closed += Dlg_Closed;
    }

    private void Dlg_Closed(object sender, EventArgs e)
    {
      Window?.Activate();
    }

    /// <summary>
    ///   Закрыть окно
    /// </summary>
    public void Close(DialogWindow dlg, object param = null)
    {
      // Any exception from closing is swallowed, so the main window is still activated afterwards.
      try
      {
        if (param == null)
          dlg.Close();
        else
          dlg.Close(param);
      }
      catch
      {
      }

      Window?.Activate();
    }

    /// <summary>
    ///   Показать модальное окно
    /// </summary>
    public T ShowModal<T>(DialogWindow dlg)
    {
      try
      {
        if (Window.IsVisible) dlg.Owner = Window;
        dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        // ShowDialog returns a nullable bool. Both false and null yield default(T); only true
        // reads Result, which must hold a T for the cast to succeed.
        var res = dlg.ShowDialog();
        if (res != true)
          return default;

        return (T) dlg.Result;
      }
      finally
      {
        // This runs on every exit path, including a failed cast, so the main window is reactivated
        // even when the dialog throws.
        Window.Activate();
      }
    }

    #endregion
  }
}

/*
 * Shows a fixed-width password dialog and turns the user's actions into a single result stream.
 * The view model checks the entry against referenceCrc and reports success. Closing the window
 * reports a close. A one-off Loaded handler brings the window to the front. When the stream ends
 * or is unsubscribed, the dialog is closed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Control;
using DravoDor.Results;
using DravoDor.Windows.ViewModels;
using DravoDor.Windows.Views.Controls;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using RelayCommand = UtilsWpf.RelayCommand;
using Result = DravoDor.Results.EnterPasswordPresenter.Result;

namespace DravoDor.Windows.Presenters
{
  public class EnterPasswordPresenter
  {
    public IObservable<Result> Start(uint referenceCrc)
    {
      var dlg = new DialogWindow();
      // The icon is looked up in the current working directory. If the file is missing, the window
      // keeps its default icon.
      var fileForIcon = System.IO.Path.Combine(Environment.CurrentDirectory, "icon.ico");
      if (System.IO.File.Exists(fileForIcon))
        dlg.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(fileForIcon));
      dlg.ShowInTaskbar = true;
      dlg.SizeToContent = System.Windows.SizeToContent.Height;
      dlg.Width = 350;
      dlg.ResizeMode = System.Windows.ResizeMode.NoResize;
      // If the "Security" resource is missing, TryFindResource gives null and the title is left
      // empty. A non-string resource would make the cast throw.
      var str = System.Windows.Application.Current.TryFindResource("Security");
      dlg.Title = (string)str;
      var c = new EnterPasswordControl();
      var vm = new EnterPasswordViewModel();
      c.DataContext = vm;
      dlg.Content = c;
      dlg.ShowActivated = true;
      Loggers.LoggerEx.Log("SHOW PASSWORD DIALOG !");
      dlg.Show();   

      // The throttle waits for Loaded to be quiet for one second. Activate then runs once on the
      // captured UI context, and only a SkipReturn is emitted.
      var obsLoaded = dlg.ObserveLoaded().Throttle(TimeSpan.FromSeconds(1)).ObserveOnSafe(System.Threading.SynchronizationContext.Current).Take(1)
        .Select(_ => { dlg.Activate(); return Result.SkipReturn(); }, e => Loggers.LoggerEx.Log(e));

      // Take(1) ends the stream at the first result Result.Merge passes on. FinallySafe then
      // closes the window, whether by success, by close, or because the subscriber left early.
      return Result.Merge( obsLoaded, vm.Start( referenceCrc ).Select(_ => Result.ReturnWithSuccess(Unit.Default)), 
          dlg.ObserveClosing().Select(_ => Result.ReturnWithClose(Unit.Default))
        )
        .FinallySafe( ()=> dlg.Close(), e => Loggers.LoggerEx.Log(e) )
        .Take(1);
    }

    private void Match(Unit success, Unit close)
    {
    }
  }
}

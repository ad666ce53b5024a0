/*
 * Opens a modeless settings dialog owned by the given window, lets each settings presenter from
 * the context show its view in the dialog's host, and combines their results into one list stream
 * whose end closes the dialog.
 */
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using UtilsDisposables;

namespace SettingsDialogPresenter
{
    public class SettingsPresenter
    {
        private readonly ISettingsContext _settingsContext;

        public SettingsPresenter(ISettingsContext settingsContext)
        {
            _settingsContext = settingsContext;
        }
        public System.IObservable<System.Collections.Generic.IList<Ixnotro.Common.Ui.Results.SettingsResult.Result>> Start(System.Windows.Window owner)
        {
            Ixnotro.Common.Ui.Control.DialogWindow dialog = new Ixnotro.Common.Ui.Control.DialogWindow();
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            dialog.Title = Application.Current.TryFindResource("CommonSettings")?.ToString();
            Ixnotro.Common.Ui.Control.Dialogs.GeneralSettingsHost host = new Ixnotro.Common.Ui.Control.Dialogs.GeneralSettingsHost();
            dialog.Content = host;
            dialog.Owner = owner;
            dialog.Show();


            // The host's apply and cancel commands must be IObservableCommand<object>, or the cast
            // throws after the dialog is already shown.
            CommonContextPresenter pres = new CommonContextPresenter(host.Add, host.Remove, (UtilsWpf.IObservableCommand<object>)host.ApplyCommand, (UtilsWpf.IObservableCommand<object>)host.CancelCommand);

            // CombineLatest emits only after every presenter has produced a result, then a fresh
            // list on each later one; completion, error or disposal closes the dialog.
            return UtilsDisposables.SafeEx.Select(_settingsContext.SettingsPresenters, 
                i => i.Start( pres)
                , e => LoggerEx.Log(e))
                .CombineLatest()
                .Finally(dialog.Close);
        }
    }
}

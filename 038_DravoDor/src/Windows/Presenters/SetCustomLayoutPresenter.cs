/*
 * Shows a modal dialog for editing a custom grid layout and reports one result: apply, with the
 * chosen columns and rows, or cancel. The view model is started on the config stream before the
 * dialog is shown. The dialog is shown inside Start itself, not on subscription, so Start returns
 * only after ShowModal returns. The returned stream then emits a single result, and when it ends
 * the view model subscription is disposed and the dialog closed.
 */
using Ixnotro.Common.Types;
using DravoDor.Windows.ViewModels;
using DravoDor.Windows.Views.Controls;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.Results;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = DravoDor.Results.SetCustomLayoutPresenter.Result;

namespace DravoDor.Windows.Presenters
{
    public class SetCustomLayoutPresenter
    {
        private readonly IContentPresenter _pres;

        public SetCustomLayoutPresenter(IContentPresenter pres)
        {
            _pres = pres;
        }

        public IObservable<Result> Start(
            Window wnd, IObservable<VideoPanelConfigModel> iconfMngr)
        {
            var usrctrl = new ChangeCustomLayoutControl();
            var viewModel = new ChangeCustomLayoutViewModel();
            usrctrl.DataContext = viewModel;

            var dlg = new CustomSettingsDialog
            {
                Title = Application.Current.TryFindResource("Edit")?.ToString(),
                Caption = Application.Current.TryFindResource("TLayoutSettings")?.ToString(),
                CustomContent = usrctrl,
            };

            dlg.ShowActivated = true;

            // The view model is fed the config stream before the dialog opens, so it can fill in
            // the current values; this subscription is disposed in FinallySafe.
            var subsc = viewModel.Start(iconfMngr);
            // ReplaySubject(1) holds the dialog result, so a subscriber that arrives after
            // ShowModal has returned still receives it.
            var replSub3 = new ReplaySubject<bool>(1);
            // The modal dialog is shown here, during Start, not when the returned stream is
            // subscribed.
            var result = _pres.ShowModal<bool>(dlg);
            replSub3.OnNext(result);

            // Whichever source emits first wins, because of Take(1). The replayed result is
            // usually already there: false becomes cancel, and true becomes apply with the view
            // model's current Columns and Rows.
            return Result.Merge(
                replSub3.Select(i =>
                    !i
                        ? Result.ReturnWithCancel(Unit.Default)
                        : Result.ReturnWithApply(new LayoutInf { Columns = viewModel.Columns, Rows = viewModel.Rows }),
                    e => { LoggerEx.Log(e); }),
                dlg
                    .ObserveClosing()
                    .Select(_ => Result.ReturnWithCancel(Unit.Default) )
            )
                .FinallySafe(() =>
                {
                    // Cleanup runs when the result stream completes or is disposed: the view model
                    // subscription ends and the dialog is closed. Errors during cleanup are
                    // logged.
                    subsc.Dispose();
                    dlg.Close();
                    
                }, e => { LoggerEx.Log(e); })
                .Take(1);
        }

        private void Match(LayoutInf apply, Unit cancel)
        {
        }
    }
}

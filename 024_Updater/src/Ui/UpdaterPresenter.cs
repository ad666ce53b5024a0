/*
 * Shows a dialog holding the progress control, starts the download and turns its outcome into one
 * result stream. Three sources are merged: completion of the download, which carries the
 * downloaded file's path; closing the dialog without a true result, which counts as cancel; and
 * any item from the view model's result stream, which also counts as cancel. The first result
 * closes the dialog, and ending the merged stream closes it again on the current synchronization
 * context.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Ui.Control;
using Loggers;
using Updater.Ui.Controls;
using Updater.Ui.ViewModels;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Brushes = System.Windows.Media.Brushes;
using SystemColors = System.Windows.SystemColors;
using PresenterResult = Updater.Results.UpdaterPresenter.Result;
using ViewModelResult = Updater.Results.UpdaterViewModel.Result;

namespace Updater.Ui
{
    class UpdaterPresenter
    {
        void Match(Unit cancel, string done)
        {

        }

        public IObservable<PresenterResult> Start(string baseuri, string postfix)
        {
            var dlg = new DialogWindow();
            dlg.SizeToContent = SizeToContent.Height;
            dlg.Width = 300;

            // "NONE" is shown when the resource is not found.
            dlg.Title = Application.Current.TryFindResource("DownloadingUpdate")?.ToString() ?? "NONE";
            
            var viewModel = new UpdaterViewModel();
            var control = new UpdaterControl
            {
                DataContext = viewModel
            };

            dlg.Content = control;
            dlg.Show();
            var updater = new AutoUpdater(baseuri, postfix);



            // The first progress item supplies the temp file path, and the finally pushes it into
            // subjDone when the download stream ends, whether by completion, error or disposal.
            // fileName stays null if no progress item ever arrived.
            string fileName = null;
            var subjDone = new Subject<string>();
            // StartUpdate reads the manifest on this thread at this call, so a missing update
            // throws here.
            var updateStart = updater.StartUpdate()
                .DoOnce(i =>
                {
                    fileName = i.Path;
                }, e => e.Log()).FinallySafe(() =>
                {
                    subjDone.OnNext(fileName);
                }, e => e.Log());

            IObservable<ViewModelResult> updaterRez = viewModel.Start(updateStart);


            return Observable.Merge(subjDone.Select(PresenterResult.ReturnWithDone),
                dlg.ObserveClosed().Where(it=>dlg.Result is bool ? (bool)dlg.Result == false : true, e => e.Log())
                    .Select(_ => PresenterResult.ReturnWithCancel(Unit.Default), e => e.Log()),
                updaterRez.Select(_ => PresenterResult.ReturnWithCancel(Unit.Default)))
                .Where(it=>it!=null)
                .DoSafe(_ =>
                {
                    // Closing with true makes the closed-event filter above drop this close, so no
                    // second cancel is produced.
                    dlg.Close(true);
                }, e => Logger.Log(e))
                .FinallySafe(() =>
                {
                    // Send runs the close synchronously through the synchronization context
                    // current on the thread where the stream ends.
                    SynchronizationContext.Current.Send(_ =>
                    {
                        dlg.Close();
                    }, null);
                   
                }, e => e.Log());            


        }
    }


}

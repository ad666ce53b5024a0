/*
 * Opens a heatmap settings dialog for one channel and reports how it ended as a single Done or
 * Cancel result. Start loads the channel's statistics config, builds the window, control and view
 * model, shows the window, and then merges two sources: the view model's outcome and the window
 * being closed. Whichever arrives first is taken. A Done outcome first writes the edited interval
 * and cell counts back to the config. Cleanup then disposes the config holder and closes the
 * window.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Storage.Configs;
using Player.Pipe.Dialogs.HeatmapSettings.Controls;
using Player.Pipe.Dialogs.HeatmapSettings.ViewModels;
using Player.Results;
using HeatmapSettingsViewModel = Player.Pipe.Dialogs.HeatmapSettings.ViewModels.HeatmapSettingsViewModel;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;


namespace Player.Pipe.Dialogs.HeatmapSettings
{
    internal class HeatmapSettingsPresenter
    {
        /// <summary>
        /// Identifies the channel whose statistics config Start loads and updates.
        /// </summary>
        private readonly string _channelId;

        private void Match(Unit done, Unit cancel)
        {
        }

        public HeatmapSettingsPresenter(string channelId)
        {
            _channelId = channelId;
        }


        public IObservable<Player.Results.HeatmapSettingsPresenter.Result> Start(IContentPresenter iPresenter)
        {
            var disp = new CompositeTrack();
            // The config is registered with disp, so the cleanup step at the end of the returned
            // sequence disposes it.
            var conf = disp.AddNew(ChannelStatisticsConfigManager.Get(_channelId));

            //Main dialog
            var dialogWindow = new DialogWindow();
            dialogWindow.SizeToContent = SizeToContent.Height;
            dialogWindow.Width = 600;
            // TryFindResource yields null when the key is missing, so the title becomes null
            // instead of throwing.
            dialogWindow.Title = Application.Current.TryFindResource("HeatMap")?.ToString();

            //Control
            var control = new HeatmapSettingsControl();
            dialogWindow.Content = control;

            //ViewModel
            var viewModel = new HeatmapSettingsViewModel();
            control.DataContext = viewModel;

            // The window is shown as soon as Start runs, before anyone subscribes to the returned
            // sequence.
            iPresenter.Show(dialogWindow, true, false);

            //Stop condition
            var closeDialog = dialogWindow.ObserveClosed()
                .Select(_ => Player.Results.HeatmapSettingsPresenter.Result.ReturnWithCancel(Unit.Default), e =>
                {
                    Loggers.LoggerEx.Log(e);
                });

            //Result observable
            var resultWork = viewModel.Start(conf.ObserveConfig.Select(i => i.Current.HeatMap))
            .Select(it =>
            {
                // The view model is fed only the HeatMap part of each config update; its outcome
                // is either an edited model or a cancel value passed straight to ReturnWithCancel.
                return it.Match(
                    model => {
                        // The config is written before Done is emitted, so the caller already sees
                        // the new interval and XCell/YCell values when Done arrives.
                        conf.SetHeatmapData(model.Interval, model.XCell, model.YCell);
                        return Player.Results.HeatmapSettingsPresenter.Result.ReturnWithDone(Unit.Default);
                    },
                    Player.Results.HeatmapSettingsPresenter.Result.ReturnWithCancel);
            }, e =>
            {
                Loggers.LoggerEx.Log(e);
            });

            // Take(1) lets exactly one result through: either the view model's outcome or the
            // Cancel that closeDialog produces when the user closes the window.
            return Observable.Merge(
                        //Results
                        Player.Results.HeatmapSettingsPresenter.Result.Merge(
                            resultWork
                        ),
                        //Or stop
                        closeDialog)
                    .Take(1)
                    .FinallySafe(() =>
                    {
                        // Disposal errors go to the logging handler, so closing the window
                        // afterwards still happens.
                        disp.Dispose(e =>
                        {
                            Loggers.LoggerEx.Log(e);
                        });
                        iPresenter.Close(dialogWindow);
                    }, e =>
                    {
                        Loggers.LoggerEx.Log(e);
                    });
        }
    }
}

/*
 * Shows the recording settings dialog for one channel and turns the user's choice into a stream of
 * done or cancel results. Start builds the window, control and view model, shows them through the
 * content presenter, and opens the recording and storage config managers for the channel. On done,
 * the edited storage and recording configs are copied into models and sent to the settings host,
 * storage first. Closing the window yields cancel. When the stream ends, the dialog is closed and
 * both managers are disposed.
 */
using BrandContract;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Configs;
using Ixnotro.Storage.Configs;
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Ui = Player.Pipe.Dialogs.RecordingSettings.Controls;
using Vm = Player.Pipe.Dialogs.RecordingSettings.ViewModels;
using Player.Contracts;
using Player.Results;

namespace Player.Pipe.Dialogs.RecordingSettings
{
    internal class RecordingSettingsPresenter
    {
        /// <summary>
        /// Selects which channel's config managers are opened, and is passed to the view model.
        /// </summary>
        private readonly string _channelId;
        private readonly IServiceResources serviceResources;
        public RecordingSettingsPresenter(string channelId, IServiceResources serviceResources)
        {
            _channelId = channelId;
            this.serviceResources = serviceResources;
        }

        public IObservable<Results.RecordingSettingsPresenter.Result> Start(IContentPresenter iPresenter, IObservable<int> observePermissions, IObservable<string> userChannelID, ISettingsManagerHost serviceHost, bool useOrigin)
        {
            var view = new DialogWindow
            {
                Title = Application.Current.TryFindResource("Recording")?.ToString(),
            };
            var ui = new Ui.RecordingSettingsControl();
            view.Content = ui;
            var vm = new Vm.RecordingSettingsViewModel(_channelId);
            ui.DataContext = vm;
            iPresenter.Show(view, true, false);


            // Owns both config managers so they live only as long as the returned stream; it is
            // disposed in the final cleanup.
            CompositeTrack disp = new CompositeTrack();
            var confMngr = disp.AddNew(RecordingConfigManager.Get(_channelId));
            var storageMngr = disp.AddNew(ChannelStorageConfigManager.Get(_channelId, serviceResources));

#pragma warning disable DF0010
            // SynchronizationContext.Current is read when Start runs, so channel id updates are
            // delivered on the calling thread's context.
            var result = vm.Start(confMngr.ObserveConfig
                , storageMngr.ObserveConfig
                , observePermissions
                , userChannelID.ObserveOnSafe(SynchronizationContext.Current)
                , useOrigin)
                .Select(it => it.Match(c => {
                    // Only these storage fields are copied from the edited config into the model
                    // sent to the host.
                    var storageModel = new ChannelStorageModel()
                    {
                        EventsTypesToStore = c.StorConf.EventsTypesToStore,
                        RemoveMediaOnDelete = c.StorConf.RemoveMediaOnDelete,
                        SnapshotArchiveSize = c.StorConf.SnapshotArchiveSize,
                        SnapshotsArchivePath = c.StorConf.SnapshotsArchivePath,
                        VideoArchiveSize = c.StorConf.VideoArchiveSize,
                        VideoArchivePath = c.StorConf.VideoArchivePath
                    };
                    serviceHost.SendStorageModel(storageModel);

                    var recordModel = new ChannelRecordingModel()
                    {
                        FileFormat = c.RecConf.FileFormat,
                        SingleEventTypes = c.RecConf.SingleEventTypes,
                        LongEventPairs = c.RecConf.LongEventPairs,
                        Status = c.RecConf.Status,
                        TimeIntervals = c.RecConf.TimeIntervals,
                        Origin = c.RecConf.Origin,
                        NewRecordOnSingleEvent = c.RecConf.NewRecordOnSingleEvent,
                        TimedEventsRecording = c.RecConf.TimedEventsRecording,
                        Bitrate = c.RecConf.Bitrate,
                        Fps = c.RecConf.Fps,
                        ChunkSize = c.RecConf.ChunkSize
                    };
                    // The recording model is sent after the storage model, and both go out before
                    // the done result is emitted.
                    serviceHost.SendRecordModel(recordModel);

                    return Results.RecordingSettingsPresenter.Result.ReturnWithDone(Unit.Default);
                }, Results.RecordingSettingsPresenter.Result.ReturnWithCancel),
                    exep => LoggerEx.Log(exep));
#pragma warning restore DF0010
            // Closing the window by any means is merged in as a cancel result, alongside the view
            // model's outcome.
            return Observable
                .Merge(Results.RecordingSettingsPresenter.Result.Merge(
                    result),
                    view.ObserveClosed().Select(_ => Results.RecordingSettingsPresenter.Result.ReturnWithCancel(Unit.Default), e => Logger.Log(e)))
                .FinallySafe(() => {
                    // The window is closed before the config managers it was editing are disposed.
                    iPresenter.Close(view);
                    disp.Dispose();
                }, exep => LoggerEx.Log(exep));
        }

        private void Match(Unit done, Unit cancel)
        {
        }
    }
}

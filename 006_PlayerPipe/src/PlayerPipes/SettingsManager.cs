/*
 * Opens per-channel settings dialogs and passes analytics configuration results back to a host.
 * Each open method takes the first dialog presenter that the factory produces for the owner handle
 * stream and starts the matching settings presenter with the stored modules and streams. The
 * resulting subscriptions go into a fresh composite, which is placed in a single serial slot, so
 * each new request swaps in its own set. Calibration, heatmap and analytics-profile dialogs are
 * started through the synchronization context captured at construction. The other dialogs start on
 * the calling thread. When the wizard, calibration or profiles dialog reports a first-branch
 * result, the manager fires ObserveAnalyticsConfigured and pushes the current model or preset to
 * the host.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using BrandContract;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Configs.PlayBack;
using Garlebex.Calibration.ViewModels;
using Player.Contracts;
using Player.Pipe.Dialogs.AnalyticsProfilesSettings;
using Player.Pipe.Dialogs.CalibrationSettings;
using Player.Pipe.Dialogs.ChannelInfoSettings;
using Player.Pipe.Dialogs.ConfigWizard;
using Player.Pipe.Dialogs.EventsSettings;
using Player.Pipe.Dialogs.HeatmapSettings;
using Player.Pipe.Dialogs.RecordingSettings;
using Player.Pipe.PlayerPipes.SnapshotProcessors;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Config;
using VAnalytics.CYVIVIA;

namespace Player.Pipe.PlayerPipes
{
    class SettingsManager : IDisposable
    {
        /// <summary>
        /// Captured once in the constructor and may be null. The calibration, heatmap and profiles
        /// paths hand it to ObserveOnSafe for both the context hop and their snapshot and metrics
        /// streams.
        /// </summary>
        private readonly SynchronizationContext? _syncCurrent;
        /// <summary>
        /// Root owner of long-lived subscriptions: it holds the dialog slot and the outer
        /// context-hop subscriptions of three open methods, and Dispose ends it.
        /// </summary>
        private readonly CompositeTrack _disposables = new();
        /// <summary>
        /// Tracks only the current dialog's composite. Every open method writes null here and then
        /// a new CompositeTrack, so the slot holds one request's subscriptions at a time.
        /// </summary>
        private readonly SerialTrack _dialogsDisposables = new();

        private readonly IObservable<long> _ownerHandle;
        private readonly IVaModule _vaModel;
        private readonly ISnapshotModule _snapshotProcessor;
        private readonly ContentPresenterFactory _contentFactory = new();
        /// <summary>
        /// Fired from the wizard, calibration and analytics-profiles result handlers, and exposed
        /// read-only through ObserveAnalyticsConfigured.
        /// </summary>
        private readonly Subject<Unit> _subjAnalyticsConfigured = new();

        private readonly IServiceResources _serviceResources;
        private readonly ISettingsManagerHost _serviceHost;
        private readonly IObservable<int> _observePermissions;
        private readonly IObservable<string> _observeChannelUserId;
        private readonly IObservable<bool> _observeUseMetrics;

        private readonly IObservable<string> _observeName;
        private readonly IObservable<PlaybackConfigModel> _observePlayback;

        public IObservable<Unit> ObserveAnalyticsConfigured => _subjAnalyticsConfigured;
        private string Id { get; }
        private IObservable<int> ObserveOriginResolution { get; }

        private IObservable<string> ObserveLastPureSource { get; }

        public SettingsManager(string id,
            IServiceResources serviceResources,
            IVaModule vaModel,
            ISnapshotModule snapshotProcessor,
            ISettingsManagerHost serviceHost,
            IObservable<long> ownerHandle,
            IObservable<int> observeOriginResolution,
            IObservable<string> observeLastPureSource,
            IObservable<int> observePermissions,
            IObservable<string> observeChannelUserId,
            IObservable<bool> observeUseMetric,
            IObservable<string> obsName,
            IObservable<PlaybackConfigModel> observePlayback)
        {
            _observePlayback = observePlayback;
            _observeName = obsName;
            ObserveOriginResolution = observeOriginResolution;
            ObserveLastPureSource = observeLastPureSource;

            _serviceResources = serviceResources;
            _serviceHost = serviceHost;
            _observePermissions = observePermissions;
            // Wrapped once, with the context current at construction, and shared by the recording
            // and events dialogs. The ChannelInfo streams are instead wrapped on each call with
            // the context current at that call.
            _observeChannelUserId = observeChannelUserId.ObserveOnSafe(SynchronizationContext.Current);

            // Keeping the dialog slot inside the root composite lets Dispose also reach whichever
            // dialog was tracked last.
            _disposables.Add(_dialogsDisposables);

            Id = id;
            _syncCurrent = SynchronizationContext.Current;
            _ownerHandle = ownerHandle;
            _vaModel = vaModel;
            _snapshotProcessor = snapshotProcessor;
            _observeUseMetrics = observeUseMetric;
        }

        /// <summary>
        /// Routes a request by SettingsType. Any value not listed in the switch is only logged and
        /// opens nothing. Recording and Events receive the permissions stream given to the
        /// constructor.
        /// </summary>
        public void RequestChannelSettings(ChannelSettingsModel model)
        {
            Loggers.LoggerEx.Log($"{Environment.NewLine}Settings requested: {model.SettingsType}");
            switch (model.SettingsType)
            {
                case SettingsType.Info:
                    OpenChannelInfoSettings();
                    break;
                case SettingsType.Calibration:
                    OpenCalibrationSettings();
                    break;
                case SettingsType.Heatmap:
                    OpenHeatmapSettings();
                    break;
                case SettingsType.AnalyticsProfiles:
                    OpenAnalyticsProfilesSettings();
                    break;
                case SettingsType.Recording:
                    OpenRecordingSettings(_observePermissions);
                    break;
                case SettingsType.Events:
                    OpenEventsSettings(_observePermissions);
                    break;
            }
        }

        public void OpenChannelInfoSettings()
        {
            // The try covers only the synchronous setup. Failures raised later inside the
            // subscriptions reach the onError handlers, which log them.
            try
            {
                // Writing null before building the new composite clears the slot first. The new
                // dialog's subscriptions are then added to disp, not to the root composite.
                _dialogsDisposables.Disposable = null;
                var disp = new CompositeTrack();
                _dialogsDisposables.Disposable = disp;

                // получить ContentPresenter
                _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                    .Take(1)
                    .Subscribe(pres =>
                    {
                        // The dialog's outcome is ignored: Take(1) ends the subscription after the
                        // first value, and the empty onNext drops it. Errors from Start's stream
                        // are logged.
                        new ChannelInfoSettingsPresenter(Id)
                            .Start(pres, ObserveOriginResolution.ObserveOnSafe(SynchronizationContext.Current), ObserveLastPureSource.ObserveOnSafe(SynchronizationContext.Current), _serviceHost,
                                _observeName, _observePlayback)
                            .Take(1)
                            
                            .Subscribe(_ => { }, e => Loggers.LoggerEx.Log(e), disp);
                    }, e => Loggers.LoggerEx.Log(e), disp);
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }
        }

        /// <summary>
        /// The AI flag is read once, before any presenter exists, and passed as useOrigin. The
        /// dialog therefore gets the value as it stood when this method was called.
        /// </summary>
        public void OpenRecordingSettings(IObservable<int> observePermissions)
        {
            try
            {
                bool useOrigin = _vaModel.GetAiEnabled();
                Loggers.LoggerEx.LogDebug1($"{Environment.NewLine}>>>>>>>>>>>>>>>>>   AI ENAMBLED (use origin)   {useOrigin}");
                _dialogsDisposables.Disposable = null;
                var disp = new CompositeTrack();
                _dialogsDisposables.Disposable = disp;
                
                // получить ContentPresenter
                _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                    .Take(1)
                    .Subscribe(pres =>
                    {
                        new RecordingSettingsPresenter(Id, _serviceResources)
                            .Start(pres, observePermissions, _observeChannelUserId, _serviceHost, useOrigin)
                            .Take(1)
                            
                            .Subscribe(_ => { }, e => Loggers.LoggerEx.Log(e), disp);
                    }, e => Loggers.LoggerEx.Log(e), disp);
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }
        }

        /// <summary>
        /// Follows the recording path without the AI flag. The permissions stream comes from the
        /// argument, which RequestChannelSettings fills with the stored one.
        /// </summary>
        public void OpenEventsSettings(IObservable<int> observePermissions)
        {
            try
            {
                _dialogsDisposables.Disposable = null;
                var disp = new CompositeTrack();
                _dialogsDisposables.Disposable = disp;

                // получить ContentPresenter
                _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                    .Take(1)
                    .Subscribe(pres =>
                    {
                        new EventsSettingsPresenter(Id, _serviceResources)
                            .Start(pres, observePermissions, _observeChannelUserId, _serviceHost)
                            .Take(1)
                            
                            .Subscribe(_ => { }, e => Loggers.LoggerEx.Log(e), disp);
                    }, e => Loggers.LoggerEx.Log(e), disp);
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }
        }

        /// <summary>
        /// Unlike the other open paths, nothing here catches a synchronous exception. One thrown
        /// while getting the presenter or subscribing reaches the caller.
        /// </summary>
        public void RequestInitialConfigure()
        {
            Loggers.LoggerEx.LogDebug1("Initial Configure requested");
            _dialogsDisposables.Disposable = null;
            var disp = new CompositeTrack();
            _dialogsDisposables.Disposable = disp;
            
            _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                .Take(1)
                .Subscribe(pres =>
                {
                    // There is no Take(1) on the wizard's stream, so every value it emits is
                    // matched. SaveConfig is handed to FinallySafe as the final action, and any
                    // error it reports is logged.
                    new ConfigWizardPresenter()
                        .Start(pres, _serviceResources, _vaModel)
                        .FinallySafe(() => { _vaModel.SaveConfig(); },
                            e => Loggers.LoggerEx.Log(e))
                        .Subscribe(
                            it =>
                            {
                                // The first branch fires the subject, tells the host the user is
                                // configured and sends the analytics model only when one exists.
                                // Its try keeps a failure there from stopping the branch, which
                                // still returns b.
                                it.Match(b =>
                                    {
                                        try
                                        {
                                            _subjAnalyticsConfigured.OnNext(Unit.Default);
                                            _serviceHost.SendUserConfigured(true);
                                            var model = _vaModel.GetAnalyticsModel();
                                            if (model != null)
                                            {
                                                _serviceHost.SendSetAnalyticsModel(model);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Loggers.LoggerEx.Log(e);
                                        }

                                        return b;
                                    },
                                    b =>
                                    {
                                        try
                                        {
                                            // The second branch moves straight on to calibration
                                            // at the ROI page. Once that body runs, it writes null
                                            // and then its own composite into the slot that held
                                            // this wizard's composite.
                                            OpenCalibrationSettings(ECalibrationPage.ROI);
                                        }
                                        catch (Exception e)
                                        {
                                            Loggers.LoggerEx.Log(e);
                                        }

                                        return b;
                                    });
                            },
                            e => Loggers.LoggerEx.Log(e), disp);
                }, e => Loggers.LoggerEx.Log(e), disp);
        }

        /// <summary>
        /// Returns whatever the module gives, null included.
        /// </summary>
        public AnalyticsModel? GetAnalyticsModel()
        {
            return _vaModel.GetAnalyticsModel();
        }

        /// <summary>
        /// Sends only when a model exists; a null result sends nothing to the host.
        /// </summary>
        public void RequestAnalyticsModel()
        {
            var model = GetAnalyticsModel();
            if (model != null)
            {
                _serviceHost.SendSetAnalyticsModel(model);
            }
        }


        /// <summary>
        /// The page defaults to ROI, which is also what the wizard passes. A snapshot is requested
        /// before the dialog is built. The presenter gets the RequestSnapshot method itself, so it
        /// can ask for more.
        /// </summary>
        public void OpenCalibrationSettings(ECalibrationPage page = ECalibrationPage.ROI)
        {
            // The single Unit only serves to run the body through ObserveOnSafe with the captured
            // context. This outer subscription goes into _disposables rather than the dialog
            // composite, so later dialog swaps leave it in place.
            Observable.Return(Unit.Default)
                .ObserveOnSafe(_syncCurrent)
                .Subscribe(b =>
                {
                    _snapshotProcessor.RequestSnapshot();
                    _dialogsDisposables.Disposable = null;
                    var disp = new CompositeTrack();
                    _dialogsDisposables.Disposable = disp;

                    // получить ContentPresenter
                    _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                        .Take(1)
                        .Subscribe(pres =>
                            {
                                new CalibrationSettingsPresenter(_snapshotProcessor.RequestSnapshot)
                                    .Start(page, pres, _vaModel,
                                        _snapshotProcessor.ObserveSnapshot.ObserveOnSafe(_syncCurrent),
                                        _observeUseMetrics.ObserveOnSafe(_syncCurrent))
                                    .Subscribe(it =>
                                        {
                                            // The first branch repeats the wizard's announcement:
                                            // subject, user-configured flag, then the model if
                                            // non-null, with failures logged. The second branch
                                            // returns Unit and does nothing.
                                            it.Match(r =>
                                                {
                                                    try
                                                    {
                                                        _subjAnalyticsConfigured.OnNext(Unit.Default);
                                                        _serviceHost.SendUserConfigured(true);
                                                        var model = _vaModel.GetAnalyticsModel();
                                                        if (model != null)
                                                        {
                                                            _serviceHost.SendSetAnalyticsModel(model);
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        Loggers.LoggerEx.Log(e);
                                                    }

                                                    return Unit.Default;
                                                },
                                                r => Unit.Default);
                                        },
                                        e => Loggers.LoggerEx.Log(e), disp);
                            },
                            e => Loggers.LoggerEx.Log(e), disp);
                }, e => Loggers.LoggerEx.Log(e), _disposables);
        }

        /// <summary>
        /// Requests a snapshot and then starts the heatmap presenter with only the content
        /// presenter. With no Take(1), every value it emits is ignored until its stream ends or the
        /// composite goes.
        /// </summary>
        public void OpenHeatmapSettings()
        {
            Observable.Return(Unit.Default)
                .ObserveOnSafe(_syncCurrent)
                .Subscribe(_ =>
                {
                    _snapshotProcessor.RequestSnapshot();
                    _dialogsDisposables.Disposable = null;
                    var disp = new CompositeTrack();
                    _dialogsDisposables.Disposable = disp;

                    // получить ContentPresenter
                    _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                        .Take(1)
                        .Subscribe(pres =>
                            {
                                new HeatmapSettingsPresenter(Id)
                                    .Start(pres)
                                    .Subscribe(it => { }, e => Loggers.LoggerEx.Log(e), disp);
                            },
                            e => Loggers.LoggerEx.Log(e), disp);
                }, e => Loggers.LoggerEx.Log(e), _disposables);
        }

        /// <summary>
        /// Combines the module's preset and enabled flag into one model. An exception from either
        /// read is logged and makes the result null. The log line runs only after both reads
        /// succeed.
        /// </summary>
        public AnalyticsInfoModel? GetPresetModel()
        {
            try
            {
                var preset = _vaModel.GetPresetModel();
                var enabled = _vaModel.GetEnableAnlytics();
                Loggers.LoggerEx.Log($"Preset model requested send");
                return new AnalyticsInfoModel {Preset = preset, Enabled = enabled};
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }

            return null;
        }

        /// <summary>
        /// A null from GetPresetModel, including one caused by a caught exception, means nothing is
        /// sent.
        /// </summary>
        public void RequestPresetModel()
        {
            var model = GetPresetModel();
            if (model != null)
            {
                _serviceHost.SendSetPresetModel(model);
            }
        }

        /// <summary>
        /// Runs through the same captured-context hop as calibration, with the outer subscription
        /// kept in _disposables. No snapshot is requested for this dialog.
        /// </summary>
        public void OpenAnalyticsProfilesSettings()
        {
            Observable.Return(Unit.Default)
                .ObserveOnSafe(_syncCurrent)
                .Subscribe(_ =>
                {
                    _dialogsDisposables.Disposable = null;
                    var disp = new CompositeTrack();
                    _dialogsDisposables.Disposable = disp;

                    // The config manager is created per request and added to the dialog's own
                    // composite. It is tracked with that dialog's subscriptions rather than living
                    // for the manager's whole lifetime.
                    VAnalyticsConfigManager confManager = disp.AddNew(new VAnalyticsConfigManager(Id));
                    
                    // получить ContentPresenter
                    _contentFactory.GetProcessDialogPresenter(_ownerHandle)
                        .Take(1)
                        .Subscribe(pres =>
                            {
                                new AnalyticsProfilesSettingsPresenter(Id)
                                    .Start(pres, _vaModel, confManager)
                                    .Subscribe(it =>
                                        {
                                            // The config is saved before the subject fires, so
                                            // ObserveAnalyticsConfigured listeners run after the
                                            // save. The preset and flag sent to the host are read
                                            // after the save. Any other result returns Unit and
                                            // does nothing.
                                            it.Match(u =>
                                                {
                                                    _vaModel.SaveConfig();
                                                    _subjAnalyticsConfigured.OnNext(Unit.Default);
                                                    
                                                    var preset = _vaModel.GetPresetModel();
                                                    var enabled = _vaModel.GetEnableAnlytics();
                                                    _serviceHost.SendSetPresetModel(new AnalyticsInfoModel
                                                    {
                                                        Preset = preset,
                                                        Enabled = enabled
                                                    });
                                                    
                                                    return Unit.Default;
                                                },
                                                u => Unit.Default);
                                        },
                                        e => Loggers.LoggerEx.Log(e), disp);
                            },
                            e => Loggers.LoggerEx.Log(e), disp);
                }, e => Loggers.LoggerEx.Log(e), _disposables);
        }

        /// <summary>
        /// Ends the root composite, which includes the dialog slot and every outer context-hop
        /// subscription. It passes a callback that logs any exception the composite reports.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose(e => Loggers.LoggerEx.Log(e));
        }
    }
}

/*
 * Connects a video location to a REST backend. It builds request headers from the license and
 * hardware id, runs a location state machine over HTTP, and keeps one ChannelManager per engine
 * video channel. Channel managers, backend results and channel states are all marshalled onto one
 * event-loop scheduler. Those results drive engine actions such as logout, permissions and
 * snapshot requests. Ping and online status come from whichever ready worker CreateStates made
 * most recently.
 */
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Common.Utils;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using static Ixnotro.Communication.Rest.Channel.States.ChannelWorker;
using Ixnotro.Communication.Rest.Location.States;
using static Ixnotro.Communication.Rest.Results.LocationWorkerResult;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using ValvoNia.Interfaces.Types;
using Loggers;
using ServiceTool;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location
{
    internal class LocationManager : DisposableBase
    {
        private readonly VersionPlatform _version;
        private readonly string _locationName;
        private readonly string _brandName;
        private readonly string _baseAddress;
        private readonly IServiceLorvetiaEngine _engine;
        private readonly IStorageServiceProvider _storage;
        private readonly IxnotroConfigManager _configManager;
        /// <summary>
        /// Owns the config manager and the online-state tracker created in the constructor; per-run
        /// resources live in the CompositeTrack returned by Run instead.
        /// </summary>
        private readonly CompositeTrack _disposables = new();
        private readonly IServiceNotificationService _notificationService;
        private readonly LocationOnlineState _onlineState;
        private readonly IHardwareInfo _hwinfo;

        public IObservable<Unit> ObservePing { get; }

        public IObservable<bool> ObserveIsOnline { get; }

        /// <summary>
        /// Holds the ping stream of the latest ready worker; the replay size of one lets a
        /// subscriber that arrives after CreateStates still receive that stream.
        /// </summary>
        private readonly ISubject<IObservable<Unit>> _subjPing = new ReplaySubject<IObservable<Unit>>(1);

        public LocationManager(
            VersionPlatform version,
            string locationName,
            string brandName,
            string baseAddress,
            IHardwareInfo hinfo,
            IServiceLorvetiaEngine engine,
            IServiceNotificationService notificationService,
            IStorageServiceProvider storage
        )
        {
            _hwinfo = hinfo;
            _notificationService = notificationService;
            _version = version;
            _locationName = locationName;
            _brandName = brandName;
            _baseAddress = baseAddress;
            _engine = engine;
            _storage = storage;
            _configManager = _disposables.AddNew(IxnotroConfigManager.Get());

            // Switch follows only the most recent inner ping stream, so each new run's ready
            // worker replaces the previous one's pings. Share gives ObservePing and
            // LocationOnlineState one common subscription.
            var obs = _subjPing.Switch().Share();
            ObservePing = obs;
            _onlineState = _disposables.AddNew(new LocationOnlineState(obs));
            ObserveIsOnline = _onlineState.ObserveOnline;
        }

        /// <summary>
        /// Starts a session for the given license and returns a disposable that owns every
        /// scheduler, channel, client and subscription of that session. The caller must dispose it
        /// to stop the session.
        /// </summary>
        internal IDisposable Run(LightLicense lic)
        {
            LoggerEx.LogDebug1("Run location manager user: " + (lic?.UserName ?? "null"));

            // These locals start as null and are filled in below; LocationModel captures them and
            // reads them at call time, so it must not run before they are assigned.
            ReadOnlyDictionary<string, string> headers = null;
            HttpModel httpModel = null;
            LocationWorkerStates locationStates = null;
            IObservable<LocationWorker.LocationState> obsStatesShared = null;
            IObservable<EventTypeModels[]> restEvTypes = null;
            CompositeTrack disp = new();
            // Every subscription below that reads or changes channels or locationData passes
            // through ObserveOnSafe(insideCtx); channelCtx is given only to the state machine.
            IScheduler insideCtx = disp.AddNew(new EventLoopScheduler());
            IScheduler channelCtx = disp.AddNew(new EventLoopScheduler());

            ChannelsStatesEmitter channelsStates = disp.AddNew(new ChannelsStatesEmitter());
            LocationData locationData = disp.AddNew(new LocationData());

            DisposableDictionary<ChannelManager, IDisposable> channels = disp.AddNew(
                new DisposableDictionary<ChannelManager, IDisposable>());

            // Reconciles the channel managers with the engine's current channel list, then queues
            // a channel sync with the backend.
            void LocationModel(IVideoChannel[] videoChannels)
            {
                var lst = videoChannels.Select(i => (IServiceVideoChannel)i).ToArray();
                // Channel states are reset to exactly the incoming ids before the diff, so states
                // of removed channels are dropped.
                channelsStates.Reset(videoChannels.Select(i => i.Id).ToArray());

                // Existing managers are matched by InternalId against each incoming channel's Id;
                // unmatched managers are removed and unmatched channels get new managers.
                var dif = channels.Container.UpdateJoin(lst, i => i.Key.InternalId, i => i.Id);

                dif.ToRemove.ForEach(i =>
                {
                    // The entry is dropped from the dictionary before the manager is cleared.
                    channels.Remove(i.Key);
                    i.Key.Clear();
                }, ex => Loggers.LoggerEx.Log(ex));

                dif.ToAdd.ForEach(i =>
                {
                    // Each channel gets its own CompositeTrack owning its manager and the
                    // manager's subscription, stored as the dictionary value for that manager.
                    CompositeTrack innerDisp = new();
                    var model = innerDisp.AddNew(new ChannelManager(i, lic, httpModel));

                    // Storage events and snapshots are filtered to this channel's id, so each
                    // manager sees only its own data.
                    var obsEvents = _storage.ObserveStorageEvens.Where(it => it.ChannelId == i.Id);
                    var obsSnapshots = _storage.ObserveStorageSnapshot.Where(it => it.ChannelId == i.Id);

                    innerDisp.AddNew(model.Run(
                            channelsStates, _notificationService, obsStatesShared, obsEvents, obsSnapshots, restEvTypes,
                            _onlineState.ObserveOnline
                        ).ObserveOnSafe(insideCtx)
                        .Subscribe(st =>
                        {
                            // A channel waiting for synchronization forces a full channel sync by
                            // clearing the last sync mark and switching the state machine.
                            if (st == ChannelState.WaitSynchronization)
                            {
                                locationData.ResetLastSyncChannel();
                                locationStates.SwitchToSyncChannels();
                            }
                        }, ex => Loggers.LoggerEx.Log(ex)));

                    channels.Add(model, innerDisp);
                }, ex => Loggers.LoggerEx.Log(ex));

                // The sync message lists the CloudId of every current channel in descending order,
                // e.g. ids 3, 7, 5 are sent as 7, 5, 3.
                var msg = new MessageSyncChannels(
                    new SyncChannels(channels.Container.Select(i => i.Key.CloudId)
                        .OrderByDescending(i => i)
                        .ToArray()).Convert(), _baseAddress,
                    headers);
                locationData.SetSyncChannels(msg);
                // This switch runs on every collection change, even when nothing was added or
                // removed.
                locationStates.SwitchToSyncChannels();
            }

            // Every message and the HttpModel reuse these headers, which carry the license email
            // and this machine's hardware id.
            headers = new ReadOnlyDictionary<string, string>(new System.Collections.Generic.Dictionary<string, string>
            {
                { "X-Client", lic.Email },
                { "X-Location", HardwareId.ReadHardwareId(_brandName) },
            });

            var msgLocationInit = new MessageInitLocation(
                new LocationInit(_version, _locationName).Convert(), _baseAddress, headers);

            var msgPing = new MessagePing(_baseAddress, headers);

            var msgSyncTime = new MessageSyncTime(_baseAddress, headers);
            locationData.SetSyncTime(msgSyncTime);
            locationData.SetInitLocation(msgLocationInit);
            locationData.SetPing(msgPing);

            httpModel = new HttpModel(_baseAddress, headers);

            HttpClient http = disp.AddNew(HttpConstructor.Create());
            locationStates = disp.AddNew(CreateStates(channelCtx, http));

            // Keeps the latest location state, so a first subscriber that arrives after the state
            // machine has started still gets it; channel managers receive it through
            // obsStatesShared.
            ReplaySubject<LocationWorker.LocationState> subjStates = new (1);
            locationStates.Run(locationData, _notificationService, httpModel)
                .Subscribe(subjStates.OnNext, e =>
                {
                    LoggerEx.Log(e);
                }, disp);
            obsStatesShared = subjStates.Share();

            // Maps each config update to its restricted event types for the channel managers.
            restEvTypes = _configManager.ObserveConfig
                .Select(i =>
                {
                    LoggerEx.LogDebug1(Environment.NewLine + "## RestrictedEventTypes");
                    return i.Current.RestrictedEventTypes;
                }, e =>
                {
                    LoggerEx.Log(e);
                });

            // Subscribed only after the captured locals above are assigned, so LocationModel never
            // sees them as null.
            _engine.ObserveCollectionChanged.ObserveOnSafe(insideCtx)
                .Subscribe(LocationModel, ex => Loggers.LoggerEx.Log(ex)
                ,disp);

            // Each backend result type is handled by one lambda; Match needs a return value, so
            // every handler returns 0, which is ignored.
            locationStates.ObserveLocationResult.ObserveOnSafe(insideCtx)
                .Subscribe(res => res.Match(
                        _ =>
                        {
                            // Gathering logs is handed to a NewThreadScheduler instead of running
                            // on insideCtx; the result is stored in locationData for sending.
                            CommonEx.Invoke(new NewThreadScheduler(), () =>
                            {
                                var msg = new MessageLogs(CloudDataHelper.GetLogs(), httpModel.BaseAddress,
                                    httpModel.BaseHeaders);

                                locationData.SetLogs(msg);
                            }, ex => Loggers.LoggerEx.Log(ex), disp);

                            return 0;
                        }, _ =>
                        {
                            LoggerEx.Log(" +||+ Logout!!", "");
                            _engine.LogOut();
                            return 0;
                        },
                        st =>
                        {
                            // Unknown cloud ids find no channel, so the request is skipped
                            // silently.
                            channels.Container.Keys.FirstOrDefault(it => it.CloudId == st)?.RequestSnapshot();
                            return 0;
                        }, inf =>
                        {
                            // The stored snapshot is requested using the channel's InternalId,
                            // converted from the cloud channel id in the result.
                            var chn = channels.Container.Keys.FirstOrDefault(it => it.CloudId == inf.CloudChanId);
                            LoggerEx.LogDebug1("snapshot for:" + chn?.InternalId + " requested");
                            if (chn != null)
                            {
                                _storage.RequestStoredSnapshot(chn.InternalId.ToString(), inf.Index,
                                    inf.CloudIndex, inf.CloudTime, inf.Time);
                            }
                            else
                            {
                                LoggerEx.LogDebug1("Channel " + inf.CloudChanId + " not founded. skip request.");
                            }

                            return 0;
                        },
                        p =>
                        {
                            // Permission names from the backend are turned back into ids with
                            // LightLicense.RestoreId before reaching the engine.
                            var records = p.Select(
                                i => new StringValueRecord<int>(LightLicense.RestoreId(i.Name), i.Value)).ToArray();
                            _engine.SetPermissions(records);
                            return 0;
                        },
                        s =>
                        {
                            LoggerEx.LogDebug1("!!!==>>   Request profile:  " + s);
                            // As with snapshots, a profile request for an unknown cloud id is
                            // ignored.
                            channels.Keys.FirstOrDefault(n => n.CloudId == s)?.RequestProfile(true);
                            return 0;
                        }, i =>
                        {
                            LoggerEx.LogDebug1("set ui password");
                            _engine.SetUiPassword(i);
                            return 0;
                        }, i =>
                        {
                            LoggerEx.LogDebug1($"set permissions  {i}");
                            _engine.SetLocationPermissions(i);
                            return 0;
                        }, i =>
                        {
                            _engine.SetLocationName(i);
                            return 0;
                        }, i =>
                        {
                            var st = string.Join(" | ", i);
                            LoggerEx.LogDebug1("Set events types: " + st);
                            SetEventsTypes(i);
                            return 0;
                        }, _ =>
                        {
                            ServiceUtil.AskToRestart(_brandName);
                            return 0;
                        }), ex => Loggers.LoggerEx.Log(ex)
                , disp);


            channelsStates.ObserveChannelStates.ObserveOnSafe(insideCtx).Subscribe(
                i =>
                {
                    locationData.SetChannelStates(i);
                }, exception => LoggerEx.Log(exception), disp);
            // The state machine is started last, after every subscription is in place, so results
            // and states from its first steps are not missed.
            locationStates.SwitchStart();
            return disp;
        }

        /// <summary>
        /// Builds the workers for one run and publishes the ready worker's ping stream, which
        /// switches ObservePing and the online state to that worker.
        /// </summary>
        private LocationWorkerStates CreateStates(IScheduler ctx, HttpClient http)
        {
            var initLoc = new InitLocationWorker(http);
            var syncTime = new SyncTimeWorker(http);
            var syncChannels = new SyncChannelsLocationWorker(http);
            var invalid = new InvalidWorker();
            var ready = new ReadyLocationWorker(http, _hwinfo, ObserveIsOnline);

            _subjPing.OnNext(ready.ObservePing);

            return new LocationWorkerStates(ctx, initLoc, syncChannels, syncTime, invalid, ready);
        }

        private void SetEventsTypes(int[] it)
        {
            // Keeps the enum members whose integer value occurs in the array, in Enum.GetValues
            // order. For input [2, 99], only the member with value 2 is kept if one exists, and 99
            // is dropped. A repeated value yields that member once for each occurrence.
            var all = Enum.GetValues(typeof(EventTypeModels)).OfType<EventTypeModels>().ToArray();
            var list = all.Join(it, i => (int)i, i => i, (a1, _) => a1).ToArray();

            _configManager.SetEventsTypes(list);
        }

        protected override void Dispose(bool disposing)
        {
            // On the finalizer path nothing is released; only the constructor's resources are
            // disposed here, not any session returned by Run.
            if (!disposing) return;
            _disposables.Dispose();
        }
    }
}

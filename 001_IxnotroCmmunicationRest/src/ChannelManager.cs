/*
 * Relays one video channel's data to a cloud service through a worker state machine. Each stream
 * from the channel and from storage is moved onto a private event loop, turned into a message
 * object carrying the cloud channel id, base address and headers, and stored in a ChannelData
 * instance. ChannelWorkerStates.Run reads that ChannelData together with location states and emits
 * the channel's ChannelState. Everything Run creates goes into one composite that is disposed when
 * the returned sequence ends. RequestProfile and RequestSnapshot post their work onto the same
 * loop, so they run in order with the stream handlers.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Cmmunication.Rest.Results;
using Ixnotro.Communication;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Ixnotro.Cmmunication.Rest.Channel.States;
using Ixnotro.Cmmunication.Rest.Channel.States.ChannelWorker;
using Ixnotro.Cmmunication.Rest.Location;
using Ixnotro.Cmmunication.Rest.Location.States.LocationWorker;
using Ixnotro.Communication.Messages;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Interfaces;
using UtilsDisposables;

using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using ValvoNia;
using ValvoNia.Interfaces.Types;
using Loggers;
using NotificationService.Contract;
using UtilsCommon;
using ChannelState = Ixnotro.Cmmunication.Rest.Channel.States.ChannelWorker.ChannelState;

namespace Ixnotro.Cmmunication.Rest
{
    class ChannelManager: IDisposable
    {
        /// <summary>
        /// All handlers marshalled here run one at a time, so ChannelData is only touched from this
        /// loop, except where a stream is not marshalled.
        /// </summary>
        private readonly IScheduler _insideCtx;
        private readonly IServiceVideoChannel _chan;
        private readonly LightLicense _lic;
        private readonly HttpModel _httpModel;

        public Id<ICoreChannelConfigModel> InternalId => _chan.Id;

        /// <summary>
        /// Recomputed on every read from the channel id and the license id, using the same call
        /// that GetSourceId applies to rule ids.
        /// </summary>
        public string CloudId => LightLicense.UpdateId(_chan.Id.Value, _lic.Id);
        
        /// <summary>
        /// Snapshots from ObserveSnapshot are passed on only while Armed is true.
        /// </summary>
        private readonly Clutch _snapClutch;

        private readonly CompositeTrack _disposables = new CompositeTrack();

        /// <summary>
        /// Lets RequestProfile(force) reach the ChannelData that exists only inside Run; a signal
        /// sent when no Run is subscribed is dropped.
        /// </summary>
        private readonly ISubject<Unit> _resetProfileCache = new Subject<Unit>();

        public ChannelManager(IServiceVideoChannel chan, LightLicense lic, HttpModel httpModel)
        {
            // Registered with _disposables, so Dispose stops the loop along with any work still
            // queued on it.
            _insideCtx = _disposables.AddNew(new EventLoopSchedulerExt());
            _chan = chan;
            _lic = lic;
            _httpModel = httpModel;
            _snapClutch = new Clutch();
        }

        internal IObservable<ChannelState> Run(
            IChannelStates ichanState, 
            IServiceNotificationService notificationService,
            IObservable<LocationState> obsLocStates,
            IObservable<StorageEventsPack> storChanEvents,
            IObservable<StorageSnapshotModel> storSnapshot,
            IObservable<EventTypeModels[]> restEvTypes)
        {
            var insideCtx = _insideCtx;
            var plocS = obsLocStates.ObserveOnSafe(insideCtx);
            var evPackS = storChanEvents.ObserveOnSafe(insideCtx);
            var snapS = storSnapshot.ObserveOnSafe(insideCtx);
            var evsS = restEvTypes.ObserveOnSafe(insideCtx);

            // Holds every subscription and object made by this Run call; FinallySafe at the end
            // disposes it when the returned sequence finishes.
            var compositePortMean = new CompositeTrack();

            var channelData = compositePortMean.AddNew(new ChannelData(_chan.Id));

            var http = compositePortMean.AddNew(new HttpClient());
            // The HttpClient is owned by this composite and is shared by the StartWorker built in
            // CreateStates.
            var channelStates = compositePortMean.AddNew(CreateStates(http));

            _resetProfileCache
                .Subscribe(_ => channelData.ResetProfileCache(), e => LoggerEx.Log(e), compositePortMean);

            // Each events pack is paired with the event type list, and the join keeps only events
            // whose EventType is in that list; for example, types A, B, C against the list [A, C]
            // keep A and C.
            evPackS.CombineLatestRight(evsS, (events, restricted) => new { events, restricted })
               .Select(i =>
                {
                    var allowedEvs = i.events.Events
                                      .Join(i.restricted, t => t.EventType, t => t, (e, _) => e)
                                      .ToArray();
                    return new StorageEventsPack(i.events.ChannelId, i.events.RulesCounter, allowedEvs);
                }, e => LoggerEx.Log(e))
               .Buffer(TimeSpan.FromSeconds(5))
               .ObserveOnSafe(insideCtx)
               .Select(buf =>
                {
                    // A window with no packs gives an empty event array, and the Where below then
                    // drops the request.
                    var allEvs = buf.SelectMany(i => i.Events).ToArray();
                    // Only the last pack's rule counter in the window is sent; it is null when the
                    // window is empty.
                    var rulesCounter = buf.LastOrDefault()?.RulesCounter;
                    var reqAna = EventModelsCollectionEx.Convert(new StorageEventsPack(InternalId, rulesCounter, allEvs), CloudId, GetSourceId);
                    // Every counter is keyed by its rule's source id.
                    var counters = reqAna.counters
                                         .Select(i => new KeyValuePair<string, int>(GetSourceId(Guid.Parse(i.Key)), i.Value), e => LoggerEx.Log(e))
                                         .Select(i => new StringIntModel(i.Key, i.Value))
                                         .ToArray();
                    return new RequestAnalytics(reqAna.events, counters);
                }, e => LoggerEx.Log(e))
               .Where(req => req.events.Length != 0, e => LoggerEx.Log(e))
               .Subscribe(req =>
               { 
                    // The latest analytics message replaces what ChannelData holds for sending.
                    var msgEvs = new MessageAnalyticsEvents(CloudId, req, _httpModel.BaseAddress, _httpModel.BaseHeaders);
                    channelData.SetEvent(msgEvs);
               }, e => LoggerEx.Log(e), compositePortMean);

            snapS
                .Subscribe(it =>
                 {
                     var msg = new MessageStoredSnapshot(CloudId, it.Value, it.SnapshotTime, it.Index, it.CloudIndex, it.CloudTime, _httpModel.BaseAddress, _httpModel.BaseHeaders);
                     channelData.SetStorageSnapshot(msg);
                 }, e => LoggerEx.Log(e), compositePortMean);

            _chan.ObserveHistogram.ObserveOnSafe(insideCtx)
                .Subscribe(it => 
                {
                    // Builds one histogram source per rule entry, stamped with the current UTC
                    // time rather than a time from the channel.
                    var msg = new MessageHistograms
                            (
                                new RequestHistograms
                                {
                                    channel_id = CloudId,
                                    origin_time = DateTime.UtcNow,
                                    sources = it.Select(i => new HistogramSource
                                    {
                                        source_id     = GetSourceId(i.RuleId),
                                        lifetime_data = i.LifetimeHist.ToArray(),
                                        counting_data = i.CounterHist.ToArray()
                                    }).ToArray()
                                }
                                ,_httpModel.BaseAddress, _httpModel.BaseHeaders);
                     channelData.SetHistogramm(msg);
                }, e => LoggerEx.Log(e), compositePortMean);


            _chan.ObserveHeatmap.ObserveOnSafe(insideCtx)
                .Subscribe(it => 
                {
                    // The cell array is passed through as is, with its width and height as the x
                    // and y cell counts.
                    var msg = new MessageHeatMap
                            (
                                new RequestHeatmap
                                {
                                    channel_id = CloudId,
                                    heatmap_data = it.Cells,
                                    origin_time = DateTime.UtcNow,
                                    x_cells = it.Width,
                                    y_cells = it.Height
                                }
                                ,_httpModel.BaseAddress, _httpModel.BaseHeaders);
                     channelData.SetHeatMap(msg);
                }, e => LoggerEx.Log(e), compositePortMean);

            _chan.ObserveAnalyticsModel.ObserveOnSafe(insideCtx)
                .Subscribe(i => 
                {
                   // A new analytics model rebuilds the full camera init message.
                   var msg = new MessageInitCamera(CameraInitEx.Convert(GetCameraInit(CloudId, i)), 
                               _httpModel.BaseAddress, _httpModel.BaseHeaders);

                    channelData.SetInitChannel(msg);
                    // Each new analytics model sends the state machine back to the sync state so
                    // that the new init is sent.
                    channelStates.SwitchToSyncChannel(insideCtx);
                }, e => LoggerEx.Log(e), compositePortMean);

            _chan.ObservePresetModel.ObserveOnSafe(insideCtx)
                .Subscribe(i =>
                 {
                    // The preset's AI flag is passed both in the profile and to the message, and
                    // the result handler below reads it back from the message.
                    ProfileInit profile = new ProfileInit(CloudId, i.Preset.SupportsAi, i.Preset.PresetType, 
                                        i.Enabled, i.Preset.Name);
                     var rq = new MessageInitProfile(i.Preset.SupportsAi,
                                                     ProfileInitEx.Convert(profile),
                                                     _httpModel.BaseAddress, 
                                                     _httpModel.BaseHeaders);

                     channelData.InitProfile(rq);
                }, e => LoggerEx.Log(e), compositePortMean);
            

            _chan.ObserveAnalyticsResetModel.ObserveOnSafe(insideCtx)
                .Subscribe(i =>
                {
                    var msg = new MessageResetAnalytics(new RequestResetAnalytics{ id = CloudId, reset_time = i.Time }, _httpModel.BaseAddress, _httpModel.BaseHeaders);
                    channelData.ResetAnalytics(msg);
                }, e => LoggerEx.Log(e), compositePortMean);

            _chan.ObserveName.ObserveOnSafe(insideCtx)
                .Subscribe(i => 
                {
                    var rq = new RequestCameraRename {channel_id = CloudId, name = i };
                    var msg = new MessageRenameCamera(rq, _httpModel.BaseAddress, _httpModel.BaseHeaders);
                    channelData.SetName(msg);
                }, e => LoggerEx.Log(e), compositePortMean);

            // Permissions are handed over unchanged, without building a message.
            _chan.ObserveChanelPermission.ObserveOnSafe(insideCtx)
                .Subscribe(i =>
                {
                    channelData.SetPermission(i);
                }, e => LoggerEx.Log(e), compositePortMean);

            _chan.ObserveSnapshot.ObserveOnSafe(insideCtx).Where(b => _snapClutch.Armed)
                .Subscribe(i => 
                {
                    var msg = new MessageSnapshot(CloudId, i.Value,  _httpModel.BaseAddress, _httpModel.BaseHeaders);
                    channelData.SetSnapshot(msg);
                }, e => LoggerEx.Log(e), compositePortMean);


            // Holds the delayed error reports so that a later non-error state can cancel them.
            var stateDisp = compositePortMean.AddNew(new CompositeTrack());
             
            // Not moved onto the loop, so these handlers run on whatever thread ObservePlayerState
            // uses.
            _chan.ObservePlayerState
                .Subscribe(i =>
                {
                    // An error state is reported only after 5 minutes; each error starts its own
                    // one-shot timer.
                    if (i.Error)
                    {
                        Observable.Interval(TimeSpan.FromMinutes(5)).Take(1).Subscribe(_ =>
                        {
                            ichanState.SetState(CloudId, i);
                        },
                        e => LoggerEx.Log(e),
                        stateDisp);
                    }
                    else
                    {
                        // A healthy state cancels all pending error reports, so an error that
                        // recovers within 5 minutes is never reported.
                        stateDisp.Clear();
                        ichanState.SetState(CloudId, i);
                    }
                }, e => LoggerEx.Log(e), compositePortMean);

            // One branch of the channel result asks for the profile again; the other clears or
            // raises the wrong-preset notification.
            channelStates.ObserveChannelResult
                .Subscribe(i => 
                {
                    i.Match<int>(
                        b =>
                        {
                            RequestProfile();
                            return 0;
                        },
                        res =>
                        { 
                            // A null result means the profile was accepted, so any earlier
                            // wrong-preset notice is removed.
                            if (res == null)
                            {
                                notificationService.RemoveAddWrongPresetNotification(InternalId);
                            }
                            else
                            { 
                                var rp = res.ResponseModel.Response as ResponseWrongPreset;
                                int[] wrongPreset = rp?.result;
                                // The cast expects every failing result here to come from a
                                // MessageInitProfile; any other message type would throw, and the
                                // error goes to the logging handler.
                                var finded = new WrongPresetNotifyModel(InternalId.Value, ((MessageInitProfile) res.Msg).SupportsAi, wrongPreset);
                                notificationService.AddWrongPresetNotification(finded);
                            }

                            return 0;
                        });
                }, e => LoggerEx.Log(e), compositePortMean);

            // Asked only after all handlers are subscribed, so the answer reaches the
            // ObserveAnalyticsModel handler above.
            _chan.RequestAnalyticsModel();

            // The state machine starts with the ChannelData filled by the handlers above and with
            // location states already marshalled onto the loop.
            var r = channelStates.Run(insideCtx, channelData, plocS)
                .Select(chst => chst, e => LoggerEx.Log(e))
                .FinallySafe(compositePortMean.Dispose, e => LoggerEx.Log(e));

            return r;
        }

        internal void Clear()
        {
            // The cache folder is named after the internal channel id, not the cloud id.
            var dirCamInfo = new DirectoryInfo(Path.Combine(IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsCacheDir, InternalId.Value));
            if (dirCamInfo.Exists)
            {
                dirCamInfo.DeleteAll(e => LoggerEx.Log(e));
            }
        }

        /// <summary>
        /// With force set, the profile cache is reset before the new request, and both steps run in
        /// that order on the loop.
        /// </summary>
        internal void RequestProfile(Boolean force = false)
        {

            _insideCtx.Schedule(() =>
            {
                if (force)
                {
                    _resetProfileCache.OnNext(Unit.Default);
                }
                _chan.RequestPresetModel();
            }, err => LoggerEx.Log(err), _disposables);
        }
        
        internal void RequestSnapshot()
        {
            _insideCtx.Schedule(() => _chan.RequestSnapshot(), 
                err => LoggerEx.Log(err), _disposables);
        }

        /// <summary>
        /// A new set of workers is built for each Run call; only StartWorker gets the HTTP client.
        /// </summary>
        private ChannelWorkerStates CreateStates(HttpClient http)
        {
            var stopW = new StopWorker();
            var startW = new StartWorker(http);
            var commonW = new CommonWorker();
            var errW = new ErrorWorker();
            var syncW = new WaitSyncWorker();

            return new ChannelWorkerStates(stopW, startW, commonW, errW, syncW);
        }

        private CameraInit GetCameraInit(string chanId, AnalyticsModel model)
        {
            // Every zone gets the fixed colour 0xFF0000 and is keyed by its source id; a null
            // region list gives an empty dictionary.
            var regions = model.RuleRegions?
                               .Select(it => new { id = GetSourceId(it.Guid),
                                                   source = new CameraInit.Sources("Zone", it.Name, 
                                                        new CameraInit.Sources.ZoneOptions(0xFF0000, 
                                                                                        it.Points?.Select(ConvertPoint, e => LoggerEx.Log(e))
                                                                                                .ToArray() ))
                                                }, e => Logger.Log(e))
                               .ToDictionary(t => t.id, t => t.source) ?? new Dictionary<string, CameraInit.Sources>();

            // Every tripwire gets its direction as an int and the fixed value 0xFF.
            var tripwares = model.Tripwares?
                        .Select(it => new { id = GetSourceId(it.Guid),
                                            source = new CameraInit.Sources("Line", it.Name,
                                                    new CameraInit.Sources.LineOptions((int)it.Direction, 0xFF, 
                                                                                 it.Points?.Select(ConvertPoint, e => LoggerEx.Log(e))
                                                                                           .ToArray() ))
                                            }, e => Logger.Log(e))
                        .ToDictionary(t => t.id, t => t.source) ?? new Dictionary<string, CameraInit.Sources>();

            // Zones and tripwires are merged into one dictionary; ToDictionary throws if an id
            // appears in both, or if a null Guid gives a null key.
            return new CameraInit(chanId, regions.Concat(tripwares)
                                                 .ToDictionary(i => i.Key.ToString(), i => i.Value));
        }

        /// <summary>
        /// A null Guid gives null, and any other Guid goes through the same conversion as CloudId.
        /// </summary>
        private String GetSourceId(Guid? id) => id == null ? null : LightLicense.UpdateId(id.ToString(), _lic.Id);

        /// <summary>
        /// Maps coordinates from -1..1 to 0..1 and flips Y; for example, X -1 becomes 0 and X 1
        /// becomes 1, while Y 1 becomes 0 and Y -1 becomes 1.
        /// </summary>
        private CameraInit.Sources.Point ConvertPoint(PointModel model)
            => new CameraInit.Sources.Point
            { 
                //К координатам UI
                X = (model.X + 1) / 2.0,
                Y = (2.0 - (model.Y + 1.0)) / 2.0
            };

        /// <summary>
        /// Only the loop and the work queued on it are disposed here; what Run created is released
        /// when the sequence Run returned ends.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}

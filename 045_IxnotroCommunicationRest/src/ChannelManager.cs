/*
 * Bridges one video channel's local streams to the cloud REST side by turning them into outgoing
 * messages. ChannelManager owns a single event-loop scheduler, and Run moves every input onto it.
 * On that loop, Run builds messages from storage events, snapshots, histograms, heat maps, resets,
 * names, permissions, presets and analytics models, and stores them in a per-run ChannelData. It
 * then hands that data, with the location states, to ChannelWorkerStates and returns that object's
 * state stream. Everything Run subscribes is tracked per run and disposed through FinallySafe on
 * the returned stream, while RequestProfile and RequestSnapshot queue work onto the same loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Channel.States;
using Ixnotro.Communication.Rest.Location;
using Ixnotro.Communication.Rest.Location.States;
using Ixnotro.Communication.Rest.Results;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Interfaces.Types;
using ValvoNia;
using ValvoNia.Interfaces.Types;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using Loggers;
using HttpModel = Ixnotro.Communication.Core.Models.HttpModel;

namespace Ixnotro.Communication.Rest
{
    /// <summary>
    /// Main worker class for any channel
    /// Process many transitions
    /// Switches channels from bad state to good and vice versa
    /// Controls all snapshot processes
    /// </summary>
    internal class ChannelManager : IDisposable
    {
        /// <summary>
        /// Class-level tracker for the scheduler and for work queued by RequestProfile and
        /// RequestSnapshot; it lives until Dispose, unlike the per-run tracker created inside Run.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// Single-threaded loop on which every handler in Run and every queued request executes, so
        /// channelData and _snapClutch are only touched from one thread at a time.
        /// </summary>
        private readonly IScheduler _insideCtx;
        private readonly IServiceVideoChannel _chan;
        private readonly LightLicense _lic;
        private readonly HttpModel _httpModel;

        //Для начала снапшота.
        private readonly Clutch _snapClutch;

        /// <summary>
        /// Channel id
        /// </summary>
        public Id<ICoreChannelConfigModel> InternalId => _chan.Id;

        /// <summary>
        /// Channel cloud Id
        /// </summary>
        public string CloudId => LightLicense.UpdateId(_chan.Id.Value, _lic.Id);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chan"></param>
        /// <param name="lic"></param>
        /// <param name="httpModel"></param>
        public ChannelManager(IServiceVideoChannel chan, LightLicense lic, HttpModel httpModel)
        {
            // Tracking the scheduler in _disposables lets Dispose stop its loop thread.
            _insideCtx = _disposables.AddNew(new EventLoopScheduler());
            _chan = chan;
            _lic = lic;
            _httpModel = httpModel;
            // Gate for ObserveSnapshot: frames pass only while it is armed, and only
            // RequestSnapshot arms it.
            _snapClutch = new Clutch();
        }

        /// <summary>
        /// Backing subject to request profile update
        /// </summary>
        private readonly ISubject<Unit> _resetProfileCache = new Subject<Unit>();

        /// <summary>
        /// Main worker method
        /// </summary>
        internal IObservable<ChannelWorker.ChannelState> Run(IChannelStates ichanState,
            IServiceNotificationService notificationService,
            IObservable<LocationWorker.LocationState> obsLocStates,
            IObservable<StorageEventsPack> storChanEvents,
            IObservable<StorageSnapshotModel> storSnapshot,
            IObservable<EventTypeModels[]> restEvTypes,
            IObservable<bool> observeOnline)
        {
            // All four inputs are moved onto _insideCtx so their handlers run serialized with the
            // channel's own streams.
            var locStates = obsLocStates.ObserveOnSafe(_insideCtx); //Cloud status observable
            var storagePackage = storChanEvents.ObserveOnSafe(_insideCtx);
            var storageSnapshot = storSnapshot.ObserveOnSafe(_insideCtx);
            var restEventTypes = restEvTypes.ObserveOnSafe(_insideCtx);

            // Per-run tracker: it collects every subscription, the HttpClient and the worker
            // states made below, and the FinallySafe callback at the end of Run disposes it.
            var disposables = new CompositeTrack();

            /* Channel data and request counter */
            var channelData = new ChannelData(_chan.Id, observeOnline);
            // channelData is added first, so it is disposed together with the subscriptions that
            // feed it.
            disposables.Add(channelData);

            // The HttpClient is only given to StartWorker through CreateStates, and its lifetime
            // is bound to this run.
            var httpClient = disposables.AddNew(HttpConstructor.Create());
            var channelStates = disposables.AddNew(CreateStates(httpClient));

            //request to reset profile cache
            _resetProfileCache
                .ObserveOnSafe(_insideCtx)
                .Subscribe(_ => { channelData.ResetProfileCache(); }, e => Loggers.LoggerEx.Log(e),
                    disposables);

            // Each stored snapshot becomes a MessageStoredSnapshot carrying the cloud channel id,
            // the local index and time, and the cloud index and time, plus the base address and
            // headers.
            storageSnapshot.ObserveOnSafe(_insideCtx).Subscribe(it =>
                {
                    //Create message snapshot
                    var data = new MessageStoredSnapshot(
                        CloudId,
                        it.Value,
                        it.SnapshotTime,
                        it.Index,
                        it.CloudIndex,
                        it.CloudTime,
                        _httpModel.BaseAddress,
                        _httpModel.BaseHeaders
                    );

                    // The message is only handed to channelData here; sending is left to the
                    // channel states that read channelData.
                    channelData.SetStorageSnapshot(data);
                }, e => Loggers.LoggerEx.Log(e),
                disposables);

            /* Take participation in request events: storage events filtered by the permitted event types */
            storagePackage
                .CombineLatestRight(restEventTypes,
                    (events, permitted) => new { events, permitted })
                .Select(i =>
                {
                    // Join keeps only events whose EventType matches an entry in the latest
                    // permitted list. With an empty list, no events survive, but the rule and
                    // typed counters are still passed on.
                    var permittedEvents = i.events.Events
                        .Join(i.permitted, t => t.EventType, t => t, (e, _) => e)
                        .ToArray();
                    // The rebuilt pack keeps the original channel id and counters and swaps in
                    // only the filtered events.
                    return new StorageEventsPack(i.events.ChannelId, i.events.RulesCounter,
                        i.events.TypedCounters, permittedEvents);
                }, e => Loggers.LoggerEx.Log(e))
                .Buffer(TimeSpan.FromSeconds(5))
                .ObserveOnSafe(_insideCtx)
                .Select(buf =>
                {
                    // Buffer gathers up to five seconds of packs; all their events are flattened
                    // into one array for a single cloud message.
                    var store = buf.SelectMany(i => i.Events).ToArray();
                    // For each RuleId, only the last counter in the buffer is kept. For example,
                    // packs carrying rule A=3 and then A=5 give A=5.
                    var rcounters = buf.SelectMany(i => i.RulesCounter)
                        .GroupBy(i => i.RuleId, (rid, cntrs) => cntrs.Last()).ToArray();
                    // Packs with no typed counters are skipped, and the rest are grouped by the
                    // RuleId of their first typed counter. For each group, all typed counters of
                    // the last pack are kept; for example, two packs for rule A with [car=1] and
                    // then [car=2, bus=1] yield [car=2, bus=1].
                    var typedCounters = buf
                        .Where(i => i.TypedCounters.Length > 0)
                        .GroupBy(i => i.TypedCounters.First().RuleId,
                            (rid, tcntrs) => tcntrs.Last())
                        .SelectMany(i => i.TypedCounters)
                        .ToArray();
                    // Guid.Parse throws FormatException when a RuleId is not a GUID; this Select
                    // overload is given a logging callback for such errors.
                    var cRules = rcounters.Select(i =>
                            new CommonCounter(GetSourceId(Guid.Parse(i.RuleId)), i.Count),
                        e => Loggers.LoggerEx.Log(e)).ToArray();

                    // Typed counters get the same license-formatted source id as the rule
                    // counters, and keep their counter type and count.
                    var cTypes = typedCounters.Select(
                        i => new TypedCounter(GetSourceId(Guid.Parse(i.RuleId)), i.CounterType,
                            i.Count), e => Loggers.LoggerEx.Log(e)).ToArray();
                    // The pack is rebuilt with this channel's internal id, then converted to the
                    // cloud format using CloudId and GetSourceId. The Where below drops any batch
                    // whose converted events are null or empty, even if counters changed.
                    return new StorageEventsPack(_chan.Id, cRules, cTypes, store)
                        .Convert(CloudId, GetSourceId);
                }, e => Loggers.LoggerEx.Log(e))
                .Where(i => (i?.events?.Length ?? 0) != 0, e => Loggers.LoggerEx.Log(e))
                .Subscribe(req =>
                {
                    // Each analytics message gets its own HeaderBuilder alongside the shared base
                    // address and headers.
                    var msg = new MessageAnalyticsEvents(CloudId, req, _httpModel.BaseAddress,
                        _httpModel.BaseHeaders,
                        new HeaderBuilder());
                    channelData.SetEvent(msg);
                }, e => Loggers.LoggerEx.Log(e),
                    disposables);

            // Take part in send histogram requests
            _chan.ObserveHistogram.ObserveOnSafe(_insideCtx)
                .Subscribe(it =>
                {
                    // origin_time is the UTC time this request is built on the loop, not the time
                    // the histogram was measured. Each rule becomes one source with its common and
                    // per-object-type histograms.
                    var data = new RequestHistograms
                    {
                        channel_id = CloudId,
                        origin_time = DateTime.UtcNow,
                        sources = it.Select(i => new HistogramSource
                        {
                            source_id = GetSourceId(i.RuleId),
                            lifetime_data = i.CommonHistogram.LifetimeHist.ToArray(),
                            counting_data = i.CommonHistogram.CounterHist.ToArray(),
                            typed_histograms = i.TypedHistograms
                                .Select(th => new TypedHistogramSource
                                {
                                    type = th.ObjectType.ToString(),
                                    counting_data = th.CounterHist,
                                    lifetime_data = th.LifetimeHist
                                }).ToArray()
                        }).ToArray()
                    };
                    // The histogram message is stored in channelData via SetHistogramm, like the
                    // other message kinds.
                    var msg = new MessageHistograms(data, _httpModel.BaseAddress,
                        _httpModel.BaseHeaders, new HeaderBuilder());
                    channelData.SetHistogramm(msg);
                }, e => Loggers.LoggerEx.Log(e), disposables);

            /* Take participation in send heat map requests */
            _chan.ObserveHeatmap.ObserveOnSafe(_insideCtx).Subscribe(it =>
            {
                // Cell counts along X and Y come from the heat map's Width and Height, sent with
                // its raw Cells array.
                var data = new RequestHeatmap()
                {
                    channel_id = CloudId,
                    origin_time = DateTime.UtcNow,
                    x_cells = it.Width,
                    y_cells = it.Height,
                    heatmap_data = it.Cells
                };
                // Like analytics and histogram messages, the heat map message gets a fresh
                // HeaderBuilder.
                var msg = new MessageHeatMap(data, _httpModel.BaseAddress, _httpModel.BaseHeaders,
                    new HeaderBuilder());
                channelData.SetHeatMap(msg);
            }, e => Loggers.LoggerEx.Log(e), disposables);

            /* Send reset events to the cloud */
            _chan.ObserveAnalyticsResetModel.ObserveOnSafe(_insideCtx).Subscribe(it =>
            {
                LoggerEx.LogDebug1("Analytics reset received in channel manager");
                // The reset uses the time carried by the reset model, not the current time, and
                // the cloud channel id as its id.
                var data = new RequestResetAnalytics
                {
                    id = CloudId,
                    reset_time = it.Time
                };
                var msg = new MessageResetAnalytics(data, _httpModel.BaseAddress,
                    _httpModel.BaseHeaders);
                channelData.ResetAnalytics(msg);
            }, e => Loggers.LoggerEx.Log(e), disposables);

            /* Channel name send name to the cloud */
            _chan.ObserveName.ObserveOnSafe(_insideCtx)
                .Subscribe(it =>
                {
                    LoggerEx.LogDebug1("new name received in channel manager");
                    // Each new name is sent as a rename request keyed by the cloud channel id.
                    var data = new RequestCameraRename { channel_id = CloudId, name = it };
                    var msg = new MessageRenameCamera(data, _httpModel.BaseAddress,
                        _httpModel.BaseHeaders);
                    channelData.SetName(msg);
                }, e => Loggers.LoggerEx.Log(e), disposables);

            // Send permission value to the cloud
            _chan.ObserveChanelPermission.ObserveOnSafe(_insideCtx)
                .Subscribe(channelData.SetPermission, e => Loggers.LoggerEx.Log(e), disposables);

            /* Snapshot processing */
            _chan.ObserveSnapshot
                .ObserveOnSafe(_insideCtx)
                .Where(_ => _snapClutch.Armed)
                .Subscribe(i =>
                {
                    // Only frames that arrive while _snapClutch is armed reach this point, so
                    // unrequested frames are dropped before a message is built.
                    var data = new MessageSnapshot(CloudId, i.Value, _httpModel.BaseAddress,
                        _httpModel.BaseHeaders);
                    channelData.SetSnapshot(data);
                }, e => Loggers.LoggerEx.Log(e), disposables);

            /* States */
            var stateDisp = disposables.AddNew(new CompositeTrack());
            _chan.ObservePlayerState.ObserveOnSafe(_insideCtx).Subscribe(i =>
            {
                // Anything tracked in stateDisp is disposed before the new player state is
                // reported.
                stateDisp.Clear();

                // The state store receives both the internal and the cloud id along with the new
                // player state.
                ichanState.SetState(InternalId, CloudId, i);
            }, e => Loggers.LoggerEx.Log(e), disposables);

            //react on request profile
            channelStates.ObserveChannelResult.ObserveOnSafe(_insideCtx).Subscribe(i =>
                {
                    // The first branch of the result asks for the profile again. The second
                    // handles the wrong-preset answer; both return 0 only because Match needs a
                    // value.
                    i.Match(_ =>
                        {
                            LoggerEx.LogDebug1("Request preset from worker results");
                            RequestProfile();
                            return 0;
                        },

                        it =>
                        {
                            // A null result clears the wrong-preset notifications for all three
                            // preset types on this channel.
                            if (it == null)
                            {
                                notificationService.RemoveAddWrongPresetNotification(
                                    PresetTypes.AiPreset,
                                    InternalId);
                                notificationService.RemoveAddWrongPresetNotification(
                                    PresetTypes.FacePreset, InternalId);
                                notificationService.RemoveAddWrongPresetNotification(
                                    PresetTypes.AiPeoplePreset, InternalId);
                            }
                            else
                            {
                                // The casts expect the answer to a MessageInitProfile request
                                // whose response is a ResponseWrongPreset.
                                var rsp = (ResponseWrongPreset)it.ResponseModel.Response;

                                var msg = (MessageInitProfile)it.Msg;

                                // The response's result is keyed by the decimal string of each
                                // PresetTypes value; a missing key or a null entry means that
                                // preset is not wrong.
                                var dict = new Dictionary<PresetTypes, int[]>
                                {
                                    { PresetTypes.AiPreset, rsp.result.Get(((int)PresetTypes.AiPreset).ToString()) },
                                    { PresetTypes.FacePreset, rsp.result.Get(((int)PresetTypes.FacePreset).ToString()) },
                                    { PresetTypes.AiPeoplePreset, rsp.result.Get(((int)PresetTypes.AiPeoplePreset).ToString()) }
                                };

                                // For each preset type, a null entry removes its notification;
                                // otherwise, a notification is added with the channel id, the
                                // message's SupportsAi flag and the returned numbers.
                                if (dict[PresetTypes.AiPreset] == null)
                                {
                                    notificationService.RemoveAddWrongPresetNotification(
                                        PresetTypes.AiPreset, InternalId);
                                }
                                else
                                {
                                    notificationService.AddNotification(
                                        new WrongPresetAiModel(
                                            $"{InternalId}", msg.SupportsAi,
                                            dict[PresetTypes.AiPreset]),
                                        string.Empty);
                                }

                                // Same rule for the face preset, using WrongPresetFaceModel.
                                if (dict[PresetTypes.FacePreset] == null)
                                {
                                    notificationService.RemoveAddWrongPresetNotification(
                                        PresetTypes.FacePreset, InternalId);
                                }
                                else
                                {
                                    notificationService.AddNotification(
                                        new WrongPresetFaceModel(
                                            $"{InternalId}", msg.SupportsAi,
                                            dict[PresetTypes.FacePreset]),
                                        string.Empty);
                                }

                                // Same rule for the people preset, which is reported through
                                // WrongPresetAiOverheadModel.
                                if (dict[PresetTypes.AiPeoplePreset] == null)
                                {
                                    notificationService.RemoveAddWrongPresetNotification(
                                        PresetTypes.AiPeoplePreset, InternalId);
                                }
                                else
                                {
                                    notificationService.AddNotification(
                                        new WrongPresetAiOverheadModel(
                                            $"{InternalId}", msg.SupportsAi,
                                            dict[PresetTypes.AiPeoplePreset]),
                                        string.Empty);
                                }
                            }

                            // Both Match branches must return the same type; the value is unused.
                            return 0;
                        }
                    );
                },
                e => Loggers.LoggerEx.Log(e), disposables);

            /* Send Init profile to the cloud */
            _chan.ReturnPresetModel()
                .Merge(_chan.ObservePresetModel)
                .ObserveOnSafe(_insideCtx)
                .Subscribe(i =>
                {
                    // Presets come from ReturnPresetModel merged with later ones from
                    // ObservePresetModel. Each carries the cloud id, the AI flag, the type, the
                    // name and the enabled flag.
                    var initProfile = new ProfileInit(CloudId, i.Preset.SupportsAi,
                        i.Preset.PresetType,
                        i.Enabled, i.Preset.Name);
                    // SupportsAi is passed to the message as well as the converted profile,
                    // because the wrong-preset handler above reads it back from the message.
                    var msg = new MessageInitProfile(i.Preset.SupportsAi, initProfile.Convert(),
                        _httpModel.BaseAddress,
                        _httpModel.BaseHeaders);
                    LoggerEx.LogDebug1(
                        $"Init profile send type:{i.Preset.PresetType} name:{i.Preset.Name} enabled:{i.Enabled}");
                    // Any presets the cloud reports as wrong come back through
                    // ObserveChannelResult and are handled above.
                    channelData.InitProfile(msg);
                }, e => Loggers.LoggerEx.Log(e), disposables);

            /* Send Init channel to the cloud */
            _chan.ReturnAnalyticsModel()
                .Merge(_chan.ObserveAnalyticsModel)
                .ObserveOnSafe(_insideCtx)
                .Subscribe(i =>
                {
                    LoggerEx.LogDebug1(
                        "Analytics model received in channel manager send init camera");
                    // Each analytics model, current or updated, is rebuilt into a full camera
                    // description from its zones, trip wires and speed wires.
                    var initCamera = GetCameraInit(CloudId, i);
                    var message = new MessageInitCamera(initCamera.Convert(), _httpModel.BaseAddress,
                        _httpModel.BaseHeaders);
                    channelData.SetInitChannel(message);

                    // The init message is stored in channelData before the states are switched to
                    // syncing, so the sync step finds it.
                    channelStates.SwitchToSyncChannel(_insideCtx);
                }, e => Loggers.LoggerEx.Log(e), disposables);

            // The identity Select only attaches error logging. FinallySafe disposes the per-run
            // tracker, ending every subscription made above, when this stream ends or its
            // subscriber leaves.
            return channelStates.Run(_insideCtx, channelData, locStates).Select(chst =>
            {
                return chst;
            }, e => Loggers.LoggerEx.Log(e)).FinallySafe(() => disposables.Dispose(), e => Loggers.LoggerEx.Log(e));
        }

        /// <summary>
        /// Clear all channel cache data when deleted
        /// </summary>
        internal void Clear()
        {
            // The cache folder is named by the internal channel id under the configured
            // communications cache root.
            var cacheDir =
                new DirectoryInfo(Path.Combine(IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsCacheDir, InternalId.Value));
            if (cacheDir.Exists)
            {
                // A missing folder is skipped; deletion errors are logged rather than thrown to
                // the caller.
                cacheDir.DeleteAll(e => Loggers.LoggerEx.Log(e));
            }
        }

        /// <summary>
        /// Call for request profile settings
        /// </summary>
        internal void RequestProfile(bool force = false)
        {
            LoggerEx.LogDebug1($"RequestProfile from channel manager");
            // Work is queued on _insideCtx so it runs in order with the stream handlers. With
            // force, the profile cache is reset before the channel is asked for its preset.
            _insideCtx.Schedule(() =>
            {
                if (force)
                {
                    _resetProfileCache.OnNext(Unit.Default);
                }
                _chan.RequestPresetModel();
            }, err => LoggerEx.Log(err), _disposables);
        }

        /// <summary>
        /// Call for request making snapshot
        /// </summary>
        internal void RequestSnapshot()
        {
            // Running on the loop keeps arming and the snapshot filter in Run on the same thread.
            _insideCtx.Schedule(() =>
            {
                // Lets the next snapshot of the channel through to the cloud.
                _snapClutch.Arm();
                // The clutch is armed before the request, so the frame produced in reply is not
                // filtered out.
                _chan.RequestSnapshot();
            }, err => LoggerEx.Log(err), _disposables);
        }

        /// <summary>
        /// Create states for channel worker representation
        /// </summary>
        /// <param name="http"></param>
        /// <returns></returns>
        private ChannelWorkerStates CreateStates(HttpClient http)
        {
            // Each call builds a fresh set of workers, one per channel state. StartWorker is the
            // only one that gets the HttpClient.
            var stopWorker = new StopWorker();
            var startWorker = new StartWorker(http);
            var commonWorker = new CommonWorker();
            var errorWorker = new ErrorWorker();
            var waitSyncWorker = new WaitSyncWorker();

            // The workers are passed in a fixed order: stop, start, common, error, wait-sync.
            return new ChannelWorkerStates(stopWorker, startWorker, commonWorker, errorWorker,
                waitSyncWorker);
        }

        /// <summary>
        /// Make camera parameters for transfer to the cloud
        /// </summary>
        /// <param name="chanId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private CameraInit GetCameraInit(string chanId, AnalyticsModel model)
        {
            // A null RuleRegions gives an empty dictionary through the ??. ToDictionary throws
            // ArgumentException if two regions map to the same source id.
            var rulesDict = model.RuleRegions?.Select(it =>
            {
                var id = GetSourceId(it.Guid);
                // Type strings Zone, Line and SpeedLine tell the cloud which options object
                // follows.
                var type = "Zone";
                var name = it.Name;
                var color = 0xff << 16; // 0xff0000;
                // ConvertPoint maps X by (x+1)/2 and flips Y by (1-y)/2. For example, (0, 0)
                // becomes (0.5, 0.5), and y=1 becomes 0 while y=-1 becomes 1. A null Points list
                // stays null.
                var points = it.Points?.Select(ConvertPoint, e => Loggers.LoggerEx.Log(e))
                    .ToArray();

                return (id, source: new CameraInit.Sources(type, name,
                    new CameraInit.Sources.ZoneOptions(color, points)));
            }, e => Loggers.Logger.Log(e)).ToDictionary(t => t.id, t => t.source) ??
                              new Dictionary<string, CameraInit.Sources>();

            var twiresDict = model.TripWires?.Select(it =>
            {
                var id = GetSourceId(it.Guid);
                var type = "Line";
                var name = it.Name;
                // The trip wire's direction is sent as the integer value of its enum.
                var dir = (int)it.Direction; // int
                var color = 0xff; // 0x0000ff;
                var points = it.Points?.Select(ConvertPoint, e => Loggers.LoggerEx.Log(e))
                    .ToArray();

                return (id, source: new CameraInit.Sources(type, name,
                    new CameraInit.Sources.LineOptions(dir, color, points)));
            }, e => Loggers.Logger.Log(e)).ToDictionary(t => t.id, t => t.source) ??
                               new Dictionary<string, CameraInit.Sources>();

            var swiresDict = model.SpeedWires?.Select(it =>
            {
                var id = GetSourceId(it.Guid);
                var type = "SpeedLine";
                var name = it.Name;
                // The speed wire's two directions are sent in order, first trip wire then second.
                var dirs = new int[]//Direction as int array
                {
                    (int)it.Descriptor.FirstTripWire.Direction,
                    (int)it.Descriptor.SecondTripWire.Direction
                };
                var color = 0xff; // 0x0000ff
                // The points of both trip wires are joined into one list, first wire's points
                // followed by second's, each converted by ConvertPoint.
                var points =
                    it.Descriptor.FirstTripWire.Points
                        .Concat(it.Descriptor.SecondTripWire.Points)
                        .Select(ConvertPoint, e => Loggers.LoggerEx.Log(e))
                        .ToArray();

                return (id, source: new CameraInit.Sources(type, name,
                    new CameraInit.Sources.SpeedOptions(dirs, color, points)));
            }, e => Loggers.Logger.Log(e)).ToDictionary(t => t.id, t => t.source) ??
                               new Dictionary<string, CameraInit.Sources>();

            // Zones, lines and speed lines are merged into one source map keyed by source id.
            // ToDictionary throws if the same id appears in more than one collection.
            return new CameraInit(chanId,
                rulesDict.Concat(twiresDict).Concat(swiresDict)
                    .ToDictionary(i => i.Key.ToString(), i => i.Value));
        }

        /// <summary>
        /// Create LightLicense format id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetSourceId(Guid? id) => id is null
            ? null
            : LightLicense.UpdateId(id.ToString(), _lic.Id);

        /// <summary>
        /// Convert core base object to cloud model
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private CameraInit.Sources.Point ConvertPoint(PointModel model) => new CameraInit.Sources.Point
        {
            X = (model.X + 1) / 2,
            Y = (2 - (model.Y + 1)) / 2
        };

        #region IDisposable Support

        /// <summary>
        /// Disposes only the class-level tracker, that is the scheduler and queued requests; each
        /// run's resources are released when its returned stream ends.
        /// </summary>
        public void Dispose() => _disposables.Dispose();
        #endregion
    }
}

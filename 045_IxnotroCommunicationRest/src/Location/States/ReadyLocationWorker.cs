/*
 * Runs the ready state of a location. It pings the server through ContinueAsync and turns each
 * parsed ping response into either a worker result or a time-sync state. It also starts payment,
 * event-type, location-info and permission services, whose outputs become results as well, and it
 * uploads channel states. Channel states take two paths: arrays that changed are sent as non-key
 * frames while online, and channels that have been in error for over a minute are sent once as key
 * frames, tracked in a static map shared by every instance. Everything created in Run is tied to
 * one CompositeTrack, which is disposed when the returned sequence ends or is unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Ixnotro.Common.Records;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Results;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location.States
{
    /// <summary>
    /// Slave: Основное состояние в которое перетекает LocationWorker после своей настройки
    /// </summary>
    internal class ReadyLocationWorker: LocationWorker
    {
        /// <summary>
        /// Remembers when a channel was first seen in error and whether its state has already been
        /// uploaded; WasSent only ever goes from false to true.
        /// </summary>
        private class StateTimeRecord
        {
            public StateTimeRecord (Id<Ixnotro.Common.Types.ICoreChannelConfigModel> channelId, CloudChannelState state, DateTime time)
            {
                ChannelId = channelId;
                State = state;
                Time = time;
            }

            /// <summary>
            /// Called under _nosignalMapSync once the record is included in a key-frame upload, so
            /// the channel is not reported again while its record stays in the map.
            /// </summary>
            public void Sent ()
            {
                WasSent = true;
            }

            public Id<Ixnotro.Common.Types.ICoreChannelConfigModel> ChannelId { get; }

            public bool WasSent { get; protected set; }
            public CloudChannelState State { get; }
            public DateTime Time { get; }
        }

        /// <summary>
        /// Словарь каналов, находящихся в состоянии ошибки
        /// </summary>
        static readonly Dictionary<string, StateTimeRecord> nosignalMap = new Dictionary<string, StateTimeRecord>();

        /// <summary>
        /// Синхронизация nosignalMap
        /// </summary>
        static readonly object _nosignalMapSync = new object();


        /// <summary>
        /// One client is used for the ping, for every channel-state upload and by each service
        /// created in Run.
        /// </summary>
        readonly HttpClient _http;

        /// <summary>
        /// Turns each ping response into the sequence of server requests that Run matches case by
        /// case.
        /// </summary>
        readonly ServerRequestsService _serversRequests;

		/// <summary>
        /// Subject для генерации события успешного пинга сервера
        /// </summary>
        ISubject<Unit> _subjPing = new ReplaySubject<Unit>(1);

        /// <summary>
        /// Source of the average CPU figure attached to each channel-state upload.
        /// </summary>
        private readonly IHardwareInfo _hinfo;

        readonly IObservable<bool> _obsIsOnline;

        /// <summary>
        /// Emits after each ping answered with ResponseCodes.Ok; the ReplaySubject of size 1
        /// replays the last such ping to new subscribers.
        /// </summary>
        public IObservable<Unit> ObservePing => _subjPing;


        public ReadyLocationWorker(HttpClient http, IHardwareInfo hinfo, IObservable<bool> observeIsOnline)
        {
            _hinfo = hinfo;
            _http = http;
            
            _serversRequests = new ServerRequestsService();
            // Share keeps one upstream subscription for the two pipelines in Run that switch on
            // the online flag.
            _obsIsOnline = observeIsOnline.Share();
        }



        /// <summary>
        /// Of all the merged branches, only the ServerTime case yields a non-null state, so the
        /// returned sequence emits only LocationState.SyncTime. Every other outcome, such as logout
        /// or snapshot requests, leaves through SetResult.
        /// </summary>
        public override IObservable<LocationState> Run (IScheduler outCtx, LocationData locationData, HttpModel model, IServiceNotificationService notificationService)
        {
            LoggerEx.LogDebug1("Ready location worker run");

            // The token source, schedulers, services and the stop log line are all registered
            // here, so disposing it in FinallySafe tears down the whole state at once.
            var disp = new CompositeTrack();


            CancellationTokenSource cts = new CancellationTokenSource();
            // Cancel runs before Dispose so pending ping and upload calls holding the token
            // observe the cancellation.
            disp.Add(() =>
            {
                cts.Cancel();
                cts.Dispose();
            });

            // Service runs and error-map updates use one event loop and the ping call another, so
            // a slow ping does not hold up the services.
            EventLoopScheduler ctxSchedPing = disp.AddNew(new EventLoopScheduler());
            EventLoopScheduler ctxSchedCall = disp.AddNew(new EventLoopScheduler());

            CancellationToken tok = cts.Token;

            PaymentService paymentService = disp.AddNew(new PaymentService(_http, model));
            EventTypesService eventTypesService = disp.AddNew(new EventTypesService(_http, model));
            LocationInfoService locationInfoService = disp.AddNew(new LocationInfoService(_http, model));
            LocationPermissionsService locationPermissionsService = disp.AddNew(new LocationPermissionsService(_http, model));


            // Its items become null and are dropped by the final Where, but merging it keeps
            // RunLogs subscribed exactly as long as Run's sequence.
            IObservable<LocationState?> l7 = locationData.RunLogs()
                .Select(_ => (LocationState?)null, e => LoggerEx.Log(e));


            disp.Add(() => LoggerEx.LogDebug1("Ready location worker stop"));


            // One shared source feeds both Zip inputs and the error-map pipeline below.
            var shobs =  locationData.ObserveChannelStates.ReplayShare();

            // Emits the current channel-state array only when it differs from the previous one by
            // channel id and state, with a full resend on the first pair and on every 60th pair.
            // Empty arrays are dropped from both sides of the Zip, so prev and curr are always
            // consecutive non-empty arrays.
            IObservable<CloudChannelState[]> obsDisplayStatesData = shobs
                                          .Where(i => i.Length != 0)
                                          .Zip(shobs.Where(i => i.Length != 0).Skip(1), (prev, curr) => (prev:prev, curr:curr))
                                          .Select((i, c) => (i:i,c:c))
                                          .Where(p =>
                                          {
                                              (CloudChannelState[] prev, CloudChannelState[] curr) i = p.i;
                                              int c = p.c;

                                              // Pair 0 and every 60th pair (60, 120, …) pass
                                              // without comparison, so the server periodically
                                              // gets the full state even when nothing changed.
                                              if (c == 0) return true;

                                              if (c % 60 == 0) return true;

                                              // The inner join on CloudId plus state name counts
                                              // the channels unchanged between the two arrays.
                                              // Example: prev [A:Ok, B:Err], curr [A:Ok, B:Ok]
                                              // gives keys AOk, BErr against AOk, BOk; that is one
                                              // match against a length of 2, so curr is sent.
                                              var m = i.prev.Join(i.curr,
                                                      t => t.CloudId + t.State.State.ToString(),
                                                      t => t.CloudId + t.State.State.ToString(),
                                                      (t1, t2) => t1)
                                                  .ToArray();


                                              return i.curr.Length != m.Length;
                                          }, e => LoggerEx.Log(e))
                                          .Select(i => i.i.curr, e => LoggerEx.Log(e));


            // Switch drops the previous inner subscription whenever the online flag changes, so
            // each array is paired with the latest flag; arrays arriving while offline are
            // dropped, not queued.
            _obsIsOnline
                .Select(ison =>
                    obsDisplayStatesData.Select(dat => (StatesData:dat, IsOnline:ison)))
                .Switch()
                .Subscribe(it =>
                {
                    if(it.IsOnline)
                        SendStates(model, it.StatesData, iKeyFrame: false, tok);
                }, e => LoggerEx.Log(e), disp);


            //отдельный поток, отправляющий статусы каналов, находящихся в ошибке более минуты
            IObservable<KeyValuePair<string, StateTimeRecord>[]> obsEmailStatesData = shobs
                                      .Where(i => i.Length != 0)
                                      .ObserveOnSafe(ctxSchedPing)
                                      .Select(i =>
                                      {
                                          //находим каналы с ошибкой
                                          IEnumerable<CloudChannelState> noSignal = i.Where(it => it.State.Error);


                                          // The map is static and shared by all instances, so
                                          // reading and updating it take the same lock as the Sent
                                          // marking further down.
                                          lock (_nosignalMapSync)
                                          {
                                              // Map keys are matched against channel Id values.
                                              // Entries in ToRemove are deleted, and channels in
                                              // ToAdd get a record stamped with the current UTC
                                              // time. Any other entry keeps its first time, so a
                                              // channel seen in error at t is returned by the
                                              // first array arriving after t+60s.
                                              var res = nosignalMap.UpdateJoin(noSignal, s => s.Key, s => s.Id.Value);
                                              //обновляем словарь каналов с ошибкой
                                              res.ToRemove.ForEach(it => nosignalMap.Remove(it.Key), e => LoggerEx.Log(e));
                                              res.ToAdd.ForEach(it => nosignalMap.Add(it.Id.Value, new StateTimeRecord(it.Id, it, DateTime.UtcNow)), e => LoggerEx.Log(e));

                                              //каналы в ошибке более минуты, о которых еще не сообщалось
                                              return nosignalMap
                                                  .Where(it => (DateTime.UtcNow - it.Value.Time).Duration() > TimeSpan.FromSeconds(60) && !it.Value.WasSent)
                                                  .ToArray();
                                          }
                                      }, e => LoggerEx.Log(e))
                                      .Where(i => i.Length != 0, e => LoggerEx.Log(e));



            _obsIsOnline
                .Select(ison =>
                    obsEmailStatesData.Select(dat => (StatesData:dat, IsOnline:ison)))
                .Switch()
                .Subscribe(val =>
                {
                    if (val.IsOnline)
                    {
                        KeyValuePair<string, StateTimeRecord>[] fw = val.StatesData;
                        var log = string.Join(Environment.NewLine,
                            fw.Select(it => $"{it.Value.State.CloudId} dur: {(DateTime.UtcNow - it.Value.Time).Duration()}"));
                        LoggerEx.LogDebug1($"Sending email states for channels {log}");
                        var sendStates = fw.Select(it => it.Value.State).ToArray();

                        // Records are marked sent before the upload is started, so a failed upload
                        // is not repeated for that channel while its record stays in the map.
                        lock (_nosignalMapSync)
                            fw.ForEach(it => it.Value.Sent(), e => LoggerEx.Log(e));

                        // Only the channel states are uploaded, flagged as a key frame.
                        SendStates(model, sendStates, iKeyFrame: true, tok);
                    }
                }, e => LoggerEx.Log(e), disp);


            IObservable<LocationState?> l5 = paymentService.Run(ctxSchedPing, null)
                .Select(i =>
                {
                    // A null service value yields an empty array, so a paid result is still set.
                    var resipay = i?.Select(it => new StringValueRecord<int>(it.Key, it.Value)).ToArray() ?? new StringValueRecord<int>[0];
                    SetResult(LocationWorkerResult.Result.ReturnWithPaid(resipay));
                    return (LocationState?)null;
                }, e => LoggerEx.Log(e));

            IObservable<LocationState?> l4 = eventTypesService.Run(ctxSchedPing, null)
                .Select(i =>
                {
                    SetResult(LocationWorkerResult.Result.ReturnWithEventTypes(i));
                    return (LocationState?)null;
                }, e => LoggerEx.Log(e));


            // The value 1 is passed to Run and filtered out again, so only other values reach
            // SetResult.
            IObservable<LocationState?> l3 = locationInfoService.Run(ctxSchedPing, 1)
                .Where(i => i != 1)
                .Select(i =>
                {
                    SetResult(LocationWorkerResult.Result.ReturnWithUiPassword(i));
                    return (LocationState?)null;
                }, e => LoggerEx.Log(e));


            // Values equal to 1 are filtered out, as for location info above.
            IObservable<LocationState?> l2 = locationPermissionsService.Run(ctxSchedPing, 1)
                .Where(i => i != 1)
                .Select(i =>
                {
                    SetResult(LocationWorkerResult.Result.ReturnWithLocPermissions(i));
                    return (LocationState?)null;
                }, e => LoggerEx.Log(e));


            // ContinueAsync drives the ping send on ctxSchedCall with a 5-second TimeSpan; null
            // responses are dropped, and the rest are observed on outCtx.
            IObservable<LocationState?> l1 = ObserveExt1.ObserveOnSafe(ObservableExt.ContinueAsync(ctxSchedCall, TimeSpan.FromSeconds(5), () =>
                    
                        locationData.PingMessage.SendAsync(_http, tok)
                    
                )
                .Where(i => i != null), outCtx)
                .Select(response =>
                {
                    IResponse resp = response.Response;
                    // ObservePing fires on any Ok response, before its body is parsed.
                    if (resp?.Code == ResponseCodes.Ok)
                        _subjPing.OnNext(Unit.Default);

                    // ParseResponse may yield several requests; SelectMany flattens them so each
                    // is matched on its own.
                    return _serversRequests.ParseResponse(response);
                }, e => LoggerEx.Log(e))
                .SelectMany(i => i)
                .Select(resp => resp.Match<LocationState?>(
                    r =>
                    {
                        //сервер отправил серверное время в ответе на ping
                        if (r.Code == ResponseCodes.ServerTime)
                        {
                            // This is the only branch in Run that yields a non-null state.
                            return LocationState.SyncTime;
                        }

                        //сервер отправил ответ на ping, в котором кука авторизации истекла
                        if (r.Code == ResponseCodes.AuthInvalid)
                        {
                            // A logout result is set, yet null is returned, so the pipeline keeps
                            // running.
                            SetResult(LocationWorkerResult.Result.ReturnWithLogout(Unit.Default));
                        }

                        return (LocationState?)null;
                    },
                    id =>
                    {
                        SetResult(LocationWorkerResult.Result.ReturnWithRequestSnapshot(id));
                        return (LocationState?)null;
                    },
                    b =>
                    {
                        SetResult(LocationWorkerResult.Result.ReturnWithLogs(Unit.Default));
                        return (LocationState?)null;
                    },
                    b =>
                    {
                        // Only Check is called here; the payment service's output is delivered
                        // through l5.
                        paymentService.Check();
                        return (LocationState?)null;
                    },
                    request =>
                    {
                        // The stored-snapshot request is forwarded only when Index parses as an
                        // int and Time as a DateTime; otherwise it is ignored without logging.
                        if (int.TryParse(request.Index, out int a) && DateTime.TryParse(request.Time, out DateTime t))
                        {
                            var info = new StoredSnapshotInfo(request.ChanId, a, request.Index, request.Time, t);
                            SetResult(LocationWorkerResult.Result.ReturnWithRequestStoredSnapshot(info));
                        }

                        return (LocationState?)null;
                    },
                    b =>
                    {
                        eventTypesService.Check();
                        return (LocationState?)null;
                    }, b =>
                    {
                        locationInfoService.Check();
                        return (LocationState?)null;
                    }, b =>
                    {
                        locationPermissionsService.Check();
                        return (LocationState?)null;
                    },
                    locationName =>
                    {
                        SetResult(LocationWorkerResult.Result.ReturnWithLocationName(locationName));
                        return (LocationState?)null;
                    }, b =>
                    {
                        SetResult(LocationWorkerResult.Result.ReturnWithLogout(Unit.Default));
                        return (LocationState?)null;
                    }, b =>
                    {
                        SetResult(LocationWorkerResult.Result.ReturnWithRestart(Unit.Default));
                        return (LocationState?)null;

                    },
                    cloudChan =>
                    {
                        SetResult(LocationWorkerResult.Result.ReturnWithRequestProfile(cloudChan));
                        return (LocationState?)null;
                    }
                ), e => LoggerEx.Log(e));
            // Merge keeps all branches subscribed together. Where drops the null placeholders, and
            // FinallySafe disposes disp on completion, error or unsubscribe.
            return Observable.Merge(l1, l3, l2, l4, l5, l7)
                .Where(i => i != null)
                .Select(i => i.Value, e => LoggerEx.Log(e))
                .FinallySafe(disp.Dispose, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Builds a channel-state message and starts its upload without awaiting it.
        /// </summary>
        void SendStates(HttpModel model, CloudChannelState[] it, bool iKeyFrame, CancellationToken tok)
        {
            if (iKeyFrame)
            {
                string serveemail = string.Join(Environment.NewLine, it.Select(i => $"{i.CloudId} {i.State.State}"));
                LoggerEx.LogDebug1($"Send for email: {serveemail}");
            }

            // ToDictionary throws if two states share a CloudId.
            Dictionary<string, RequestChannelState.ChannelStateInfo> stateinfos = it.ToDictionary(i => i.CloudId,
                i => new RequestChannelState.ChannelStateInfo()
                {
                    state = (int)i.State.State
                });

            // Rounds the average CPU away from zero, so 42.5 becomes 43 and 42.4 becomes 42.
            int avgCpu = (int)Math.Round(_hinfo.GetAverageCpu(), MidpointRounding.AwayFromZero);
            // not_key_frame is the inverse of iKeyFrame.
            var reqchan = new RequestChannelState() { avg_cpu = avgCpu, states = stateinfos, not_key_frame = !iKeyFrame };
            var msg = new MessageChannelState(reqchan, model.BaseAddress, model.BaseHeaders);

            //отправка статусов не входит в основной поток
            Task.Run(async () =>
            {
                // Upload failures and cancellation are swallowed here, so they never reach Run's
                // pipelines; the token also keeps the task from starting after disposal.
                try
                {
                    await msg.SendAsync(_http, tok);
                }
                catch
                {
                }
            }, tok);
        }
    }
}

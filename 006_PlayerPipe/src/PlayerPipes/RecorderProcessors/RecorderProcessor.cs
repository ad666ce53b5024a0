/*
 * Connects reactive configuration, analytics and frame signals to a BaseRecording that is rebuilt
 * on the scheduler whenever one of its inputs changes. The recording config, play-flow data,
 * permissions, analytics model and video fps are combined. Each combination creates a new
 * recording from the previous one and pushes its new-recording, done and state streams into
 * subjects. Consumers read those subjects through Switch, so they follow only the latest
 * recording. Events, metadata and analytics-configured signals go to the current recording, and
 * each NewFrame call becomes a frame tick that carries the latest chunk size and storage path.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Core.Configs;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Loggers;
using Player.Pipe.PlayerPipes.AnalyticsProcessors;
using Player.Playback;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Types;
using UtilsWpf;
using Ixnotro.Storage.Configs;
using BrandContract;

namespace Player.Pipe.PlayerPipes.RecorderProcessors
{
    internal class RecorderProcessor : IRecordingProcessor
    {
        /// <summary>
        /// Carries a bare tick for each NewFrame call; the frame pointer itself is not forwarded.
        /// </summary>
        private readonly Subject<Unit> _subjNewFrame = new Subject<Unit>();

        private readonly Subject<EventModelsCollection> _subjRecordedEvents = new Subject<EventModelsCollection>();
        public IObservable<EventModelsCollection> ObserveRecordedEvents => _subjRecordedEvents;

        private readonly IScheduler _syncCtx;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly CompositeTrack _syncDisp = new CompositeTrack();
        private BaseRecording _recording;
        private readonly string _channelId;
        private readonly IObservable<int> _observePermissions;
        /// <summary>
        /// A ReplaySubject of size one, so a subscriber that arrives after a recording was created
        /// still gets that recording's state stream; Switch drops the previous recording's stream
        /// when a new one is pushed.
        /// </summary>
        private readonly ISubject<IObservable<RecordingStatusModel>> _subjRecordingState = new ReplaySubject<IObservable<RecordingStatusModel>>(1);
        public IObservable<RecordingStatusModel> ObserveRecordingState => _subjRecordingState.Switch();

        /// <summary>
        /// This is a plain subject, unlike the state subject, so a late subscriber sees nothing
        /// until the next recording is created.
        /// </summary>
        private readonly ISubject<IObservable<string>> _subjNewRecord = new Subject<IObservable<string>>();
        public IObservable<string> ObserveNewRecording => _subjNewRecord.Switch();

        private readonly ISubject<IObservable<string>> _subjRecordingDone = new Subject<IObservable<string>>();
        public IObservable<string> ObserveRecordingDone => _subjRecordingDone.Switch();

        public RecorderProcessor(
            IScheduler ctx, 
            string channelId,
            IObservable<StorageConfigModel> observeStorageConfig,
            IObservable<ChannelStorageConfigModel> observeChannelStorageConfig,
            IObservable<CoreRecordingConfigModel> observeRecordingConfig, 
            IObservable<EventModelsCollection> observeEvents, 
            IAnalyticsHost analyticsHost,
            IServiceResources resources,
            IObservable<PlayFlowData> observePlayFlow,
            IObservable<int> observePermissions,
            IObservable<double> observeVideoFps
            )
        {
            _channelId = channelId;
            _observePermissions = observePermissions;
            _syncCtx = ctx;
            // Analytics-configured signals are moved onto the scheduler here and later trigger
            // Flash on the current recording.
            var obsConfigured = analyticsHost.ObserveAnalyticsConfigured.ObserveOnSafe(_syncCtx);
            ProcessRecording(observeRecordingConfig, observeStorageConfig, observeChannelStorageConfig, analyticsHost.ObserveMetadata, observeEvents, observePlayFlow, obsConfigured, analyticsHost.ObserveAnalyticsModel, observeVideoFps);
        }

        private void ProcessRecording(IObservable<CoreRecordingConfigModel> observeConfigs, IObservable<StorageConfigModel> observeStorageConfigs,
            IObservable<ChannelStorageConfigModel> observeChannelStorageConfig,
            IObservable<VAMetadata> observeMetadata, IObservable<EventModelsCollection> obsEventsCollection, IObservable<PlayFlowData> observeDll,
            IObservable<Unit> observeFlash, IObservable<AnalyticsModel> observeAnalyticsModel, IObservable<double> observeVideoFps)
        {
            // CombineLatest waits until every input has emitted once; after that, any change in
            // config, play flow, permissions, model or fps builds a new recording.
            observeConfigs.CombineLatest(observeDll, (c, d) => new {conf = c, dll = d})
                .CombineLatest(_observePermissions, observeAnalyticsModel, observeVideoFps, (c, p, m, f) => new { c.conf, c.dll, perm = p, model = m, vidFps = f})
                .ObserveOnSafe(_syncCtx)
                .Subscribe(it => 
                {
                    (Environment.NewLine + ">>>>>>> CREATE RECORDING").LogDebug1();
                    // Не разбираемся в существующих Environment, просто создаем и инициализируем новый. Сборщик мусора почистит
                    _recording = BaseRecording.Create(_syncCtx, it.model, it.conf, it.dll, _recording, it.perm, it.vidFps);

                    // Create may return null, and then _recording becomes null. The subjects keep
                    // the previous recording's streams, and the event and metadata pipelines below
                    // skip until a recording exists again.
                    if (_recording != null)
                    {
                        _subjNewRecord.OnNext(_recording.ObserveNewRecording);
                        _subjRecordingDone.OnNext(_recording.ObserveRecordingDone);
                        _subjRecordingState.OnNext(_recording.RecordingState);
                    }
                }, e => e.Log(), _disposables);

            // Passing through to desired temporoary events source -- preferable, generator producing events
            obsEventsCollection?
                .ObserveOnSafe(_syncCtx)
                .Where(_ => _recording != null)
                .Subscribe(ev =>
                {
                    // SetEvent returns the collection the recording produced for this event, and
                    // that collection is republished through ObserveRecordedEvents.
                    var collection = _recording.SetEvent(ev);
                    _subjRecordedEvents.OnNext(collection);
                }, e => e.Log(), _disposables);

            // Store into recording, where metainformation is separate from temporary and original events
            observeMetadata?
                .ObserveOnSafe(_syncCtx)
                .Where(_ => _recording != null)
                .Subscribe(i => _recording?.CollectMetadata(i),
                e => e.Log(), _disposables);

            // Since max chunk size supposed to be changed we store it in recording
            var obsStorage = observeStorageConfigs
                .Where(i => !string.IsNullOrWhiteSpace(i?.RecordingPath), e => e.Log())
                .CombineLatest(observeChannelStorageConfig, observeConfigs, (s, chs, rec) =>
                {
                    // A channel-specific archive path wins; otherwise the path comes from the
                    // global storage config and the channel id. A failure to create the directory
                    // is only logged, so the path is still emitted even if the directory does not
                    // exist.
                    var storagePath = chs.VideoArchivePath ?? StorageConfigManager.GetRecordingsPath(s, _channelId); ;
                    try
                    {
                        // path for video recording
                        Directory.CreateDirectory(storagePath);
                    }
                    catch (Exception e)
                    {
                        e.Log();
                    }
                    return new {recSize = rec.ChunkSize, path = storagePath};
                })
                .Where(i => !string.IsNullOrWhiteSpace(i.path), e => e.Log());

            // observeFlash is the analytics-configured signal passed in from the constructor.
            observeFlash
                .ObserveOnSafe(_syncCtx)
                .Subscribe(_ => _recording?.Flash(), e => e.Log(), _disposables);

            // Frames are dropped until the storage pipeline has emitted a path. After that, each
            // tick, and each storage or config change, calls NewFrame with the latest chunk size
            // and path. The storage pipeline, including its directory creation, runs only through
            // this subscription.
            _subjNewFrame
                .CombineLatest(obsStorage, (_, c) => c)
                .ObserveOnSafe(_syncCtx)
                .Subscribe(r => _recording?.NewFrame(r.recSize,  r.path), e => e.Log(), _disposables);
        }

        // Метод для получения нового кадра
        public bool NewFrame(IntPtr frame, Action<Exception> onErr)
        {
            // Only signals a tick; any failure inside the recording is logged by the subscription
            // and is not reported through onErr or the return value.
            _subjNewFrame.OnNext(Unit.Default);
            return true;
        }

        public void Dispose()
        {
            // Ends the pipelines subscribed in ProcessRecording; disposal errors are logged, not
            // thrown.
            _disposables.Dispose(e => e.Log());
            _syncDisp.Dispose(e => e.Log());
        }
    }
}

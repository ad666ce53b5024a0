/*
 * Holds one channel's outgoing message pipeline. One HTTP client is shared by six queues and a
 * cache manager. The data, histogram and heatmap queues also share a message cache stored under a
 * per-channel directory. Callers push messages through the Set methods. RunOnline and RunNonCached
 * merge the response streams of their queues. Init-camera and permission values are published
 * through subjects, and ChannelChanged compares the current init content with the last one marked
 * successful.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Core;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Messages.Cache;
using Ixnotro.Communication.Core.Messages.MessagesQueues;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Interfaces;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest
{
    class ChannelData : IDisposable
    {
        /// <summary>
        /// Starts with null so the subject always has a current value; ObserveInitChannelReady
        /// filters that null out, so subscribers get the latest real message on subscribe.
        /// </summary>
        private readonly ISubject<MessageInitCamera> _subjInitCamera = new BehaviorSubject<MessageInitCamera>(null);
        private readonly ISubject<int> _subjPermission;

        private readonly ISingleMessageQueue _snapshotsQueue;
        private readonly ISingleMessageQueue _eventSnapshotsQueue;
        private readonly ISingleMessageQueue _dataQueue;
        private readonly ISingleMessageQueue _histogramQueue;
        private readonly ISingleMessageQueue _heatmapQueue;
        private readonly ISingleMessageQueue _commonQueue;
        private readonly CacheManager _cacheMngr;


        public IObservable<MessageInitCamera> ObserveInitChannelReady =>
            this._subjInitCamera
                .Where(i => i != null);

        public UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel> Id { get; }
        public MessageInitCamera InitChannel { get; private set; }
        public IObservable<int> ObservePermission => this._subjPermission;

        private string LastInitChannel { get; set; }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ChannelData(Id<Ixnotro.Common.Types.ICoreChannelConfigModel> id, IObservable<bool> onlinestate)
        {
            this.Id = id;

            // The client and every queue are added to _disposables, so Dispose releases them
            // together.
            var client = _disposables.AddNew(HttpConstructor.Create());

            // The two snapshot queues list NoData as their special response code, while the common
            // and cached queues list Done and CacheCannotBeDeserialized.
            this._eventSnapshotsQueue = _disposables.AddNew(new SingleQueue(client, IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, new[] { ResponseCodes.NoData }));
            this._snapshotsQueue = _disposables.AddNew(new SingleQueue(client, IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, new[] { ResponseCodes.NoData }));
            this._commonQueue = _disposables.AddNew(new SingleUniqueQueue(client, IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, new[] { ResponseCodes.Done, ResponseCodes.CacheCannotBeDeserialized }));
            // create cache operators        
            var path = Path.Combine(IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsCacheDir, id.Value);
            // Cache storage sits in a subdirectory named by id.Value under the configured cache
            // directory, kept for CacheLengthInDays.
            var storageOps = new CacheStorageOperations(new MemoryStorageCache(), path, IxnotroCommunicationEnvironmentConfig.CacheLengthInDays);
            var cacheOps = new MessageCacheOperator(storageOps);
            // Runs before the cached queues and the cache manager are handed cacheOps.
            storageOps.Init();
            // add specific queues
            var specialCodes = new ResponseCodes[] { ResponseCodes.Done, ResponseCodes.CacheCannotBeDeserialized };
            // All three cached queues and the cache manager share one cacheOps and the same
            // online-state stream.
            this._dataQueue = _disposables.AddNew(new SingleCachedQueue(client, specialCodes, cacheOps, onlinestate));
            this._histogramQueue = _disposables.AddNew(new SingleCachedQueue(client, specialCodes, cacheOps, onlinestate));
            this._heatmapQueue = _disposables.AddNew(new SingleCachedQueue(client, specialCodes, cacheOps, onlinestate));
            // add cache manager
            _cacheMngr = new CacheManager(id.ToString(), client, specialCodes, onlinestate, cacheOps );
            
            // Replays only the last permission, so a late subscriber gets the current value, or
            // nothing until SetPermission is called.
            this._subjPermission = new ReplaySubject<int>(1);
        }

        public IDisposable RunCacheManagement() => _cacheMngr.RunCacheStorageManagement();

        public IObservable<MessageResponseModel> RunOnline()
        {
            // The cache manager lives only as long as the merged stream: Finally disposes it on
            // completion, error or unsubscription.
            var disp = _cacheMngr.Run();
            return Observable.Merge(_dataQueue.Run(), _histogramQueue.Run(), _heatmapQueue.Run()).Finally(() => disp.Dispose());
        }
        public IObservable<MessageResponseModel> RunNonCached() => Observable.Merge(_commonQueue.Run(), _snapshotsQueue.Run(), _eventSnapshotsQueue.Run());

        public void SetInitChannel(MessageInitCamera msg)
        {
            // Stored before publishing, so subscribers that read InitChannel see the new message.
            this.InitChannel = msg;
            this._subjInitCamera.OnNext(this.InitChannel);
        }

        /// <summary>
        /// Requires SetInitChannel to have been called first, since InitChannel is dereferenced.
        /// </summary>
        public void InitChannelSuccess() => this.LastInitChannel = this.InitChannel.GetStringContent();
        /// <summary>
        /// After this, ChannelChanged returns true until the next InitChannelSuccess.
        /// </summary>
        public void ResetInitChannel() => this.LastInitChannel = null;

        /// <summary>
        /// Returns true if init channel data is different from last initialized
        /// </summary>
        public bool ChannelChanged()
        {
            var curInit = this.InitChannel?.GetStringContent();
            // With LastInitChannel null the result is true. After InitChannelSuccess with an
            // unchanged message it is false. If a message with different content arrives, or
            // InitChannel becomes null, it is true again.
            return string.IsNullOrWhiteSpace(this.LastInitChannel) || this.LastInitChannel != curInit;
        }

        /// <summary>
        /// Gates only events, histograms and heatmaps; snapshots and common messages still go
        /// through.
        /// </summary>
        internal void StopData() => _dataStopped = true;

        private bool _dataStopped;

        public void ProceedData() => _dataStopped = false;

        internal void SetEvent(MessageAnalyticsEvents msg)
        {
            // Messages arriving while stopped are dropped, not held for later.
            if (_dataStopped)
                return;
            _dataQueue.SendMessage(msg);
        }

        public void SetHistogramm(MessageHistograms msg)
        {
            if (_dataStopped)
                return;
            _histogramQueue.SendMessage(msg);
        }
        internal void SetHeatMap(MessageHeatMap msg)
        {
            if (_dataStopped)
                return;
            _heatmapQueue.SendMessage(msg);
        }

        internal void SetSnapshot(MessageSnapshot value)
        {
            _snapshotsQueue.SendMessage(value);
        }

        internal int SetStorageSnapshot(MessageStoredSnapshot msg)
        {
            _eventSnapshotsQueue.SendMessage(msg);
            // Returns the queue size after enqueuing, so the caller can see the backlog of stored
            // snapshots.
            return _eventSnapshotsQueue.Count;
        }

        public void SetName(MessageRenameCamera msg) => this._commonQueue.SendMessage(msg);


        internal void ResetAnalytics(MessageResetAnalytics msg) => _commonQueue.SendMessage(msg);

        /// <summary>
        /// Resets the common queue's cache for one fixed key string.
        /// </summary>
        internal void ResetProfileCache() => this._commonQueue.ResetCache("BD9D5AD7-3F64-4B72-AD64-FB81FC5ECB7F");

        internal void InitProfile(MessageInitProfile msg) => _commonQueue.SendMessage(msg);

        /// <summary>
        /// Reaches current subscribers and is replayed to later ones.
        /// </summary>
        public void SetPermission(int i) => this._subjPermission.OnNext(i);

        public void Dispose() => this._disposables.Dispose();
    }
}

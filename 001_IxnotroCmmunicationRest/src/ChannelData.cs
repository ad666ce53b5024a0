/*
 * Holds the outgoing traffic of one channel in three queues that share a single HttpClient:
 * snapshots, analytics data and common messages. Callers push messages through the Set, Init and
 * Reset methods, and each queue's responses are exposed by its Run method. StopData and
 * ProceedData gate only the analytics data messages. The content of the last confirmed init
 * message is kept as text, so ChannelChanged can tell whether it must be sent again.
 */
using System;
using System.IO;
using System.Reactive.Subjects;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest {
    internal class ChannelData : IDisposable {
        private readonly CompositeTrack    _disposables = new CompositeTrack();
        /// <summary>
        /// Replays its latest value, so a subscriber that joins late still gets the most recent
        /// permission.
        /// </summary>
        private readonly ISubject<int>     _subjPermission;
        private readonly ISingleMessageQueue _snapshotsQueue;

        private readonly ISingleMessageQueue _dataQueue;
        private readonly ISingleMessageQueue _commonQueue;

        /// <summary>
        /// While true, events, histograms and heat maps are discarded; snapshots and common
        /// messages are unaffected.
        /// </summary>
        private bool _dataStopped;

        public Id<Common.Types.ICoreChannelConfigModel> Id { get; }

        public MessageInitCamera InitChannel { get; private set; }

        public IObservable<int> ObservePermission => _subjPermission;

        /// <summary>
        /// String content of the init message at its last confirmed send; null means no send has
        /// been confirmed.
        /// </summary>
        private string LastInitChannel { get; set; }

        public ChannelData(Id<Common.Types.ICoreChannelConfigModel> id) {
            Id = id;
            // The client is registered once and shared by all three queues, so disposing the
            // composite releases it with them.
            var client = _disposables.AddNew(new System.Net.Http.HttpClient());

            _snapshotsQueue = _disposables.AddNew(new SingleQueue(client, IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, new[] { ResponseCodes.SkipThisTime }, SingleQueue.QType.Rotate));
            // Only the data queue gets a cache directory: one per channel, made by combining the
            // cache root with the id value.
            _dataQueue      = _disposables.AddNew(new SingleQueue(client, IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, new[] { ResponseCodes.Success, ResponseCodes.Offline }, SingleQueue.QType.Rotate
                                                                  , System.IO.Path.Combine(IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsCacheDir, id.Value)));
            _commonQueue    = _disposables.AddNew(new SingleUniqueQueue(client, IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, new[] { ResponseCodes.Success, ResponseCodes.Offline }, SingleQueue.QType.OnlyChange));

            _subjPermission = new ReplaySubject<int>(1);
        }

        public void SetInitChannel(MessageInitCamera msg) {
            InitChannel = msg;
        }

        public IObservable<MessageResponseModel> RunData()
            => _dataQueue.Run(4);

        public IObservable<MessageResponseModel> RunCommon()
            => _commonQueue.Run(4);

        public IObservable<MessageResponseModel> RunSnapshots()
            => _snapshotsQueue.Run(4);

        /// <summary>
        /// Call after the init message was accepted, so that ChannelChanged returns false until the
        /// content of InitChannel differs.
        /// </summary>
        public void InitChannelSuccess() {
            LastInitChannel = InitChannel?.GetStringContent();
        }

        public void ResetInitChannel() {
            LastInitChannel = null;
        }

        /// <summary>
        /// After a confirmed send with content A, an init message whose content is A gives false
        /// and one with content B gives true. It is also true when nothing is recorded, including
        /// after ResetInitChannel.
        /// </summary>
        public bool ChannelChanged() {
            var actual = InitChannel?.GetStringContent();

            return string.IsNullOrWhiteSpace(LastInitChannel) || LastInitChannel != actual;
        }

        internal void StopData() {
            _dataStopped = true;
        }

        public void ProceedData() {
            _dataStopped = false;
        }

        /// <summary>
        /// The event is dropped, not buffered, so ProceedData does not send it later.
        /// </summary>
        internal void SetEvent(MessageAnalyticsEvents msg) {
            if (_dataStopped)
                return;

            _dataQueue.SendMessage(msg);
        }

        public void SetHistogramm(MessageHistograms msg) {
            if (_dataStopped)
                return;

            _dataQueue.SendMessage(msg);
        }

        internal void SetHeatMap(MessageHeatMap msg) {
            if (_dataStopped)
                return;

            _dataQueue.SendMessage(msg);
        }

        internal void SetSnapshot(MessageSnapshot value) {
            _snapshotsQueue.SendMessage(value);
        }

        internal void SetStorageSnapshot(MessageStoredSnapshot msg) {
            _snapshotsQueue.SendMessage(msg);
        }

        public void SetName(MessageRenameCamera msg) {
            _commonQueue.SendMessage(msg);
        }

        internal void ResetAnalytics(MessageResetAnalytics msg) {
            _commonQueue.SendMessage(msg);
        }

        internal void ResetProfileCache() {
            _commonQueue.ResetCache(Guid.Parse("BD9D5AD7-3F64-4B72-AD64-FB81FC5ECB7F"));
        }

        internal void InitProfile(MessageInitProfile msg) {
            _commonQueue.SendMessage(msg);
        }

        public void SetPermission(int i) {
            _subjPermission.OnNext(i);
        }

        /// <summary>
        /// Disposes the client and the three queues registered in the composite.
        /// </summary>
        public void Dispose() {
            _disposables.Dispose();
        }
    }
}

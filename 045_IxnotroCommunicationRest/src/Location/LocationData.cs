/*
 * Holds the most recent messages of one location and remembers the text of the last init and
 * sync-channels messages that were sent successfully. The change checks compare the current
 * message text with that remembered text, so an unchanged message can be skipped. It also owns an
 * HTTP client and a log queue that both go away on Dispose, and it passes channel-state snapshots
 * on through a plain subject.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Subjects;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Messages.MessagesQueues;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location
{
    class LocationData : IDisposable
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// A plain Subject keeps nothing, so only subscribers present at the moment of
        /// SetChannelStates receive a snapshot.
        /// </summary>
        private readonly ISubject<CloudChannelState[]> _subjChanelStates = new Subject<CloudChannelState[]>();
        private readonly ISingleMessageQueue _logsQueue;

        public MessageInitLocation InitLocation { get; private set; }
        public MessageSyncChannels SyncChannels { get; private set; }
        public MessageSyncTime SyncTime { get; private set; }
        public MessagePing PingMessage { get; private set; }
        public IObservable<CloudChannelState[]> ObserveChannelStates => _subjChanelStates;
        private string LastInitLocation { get; set; }
        private string LastSyncChannels { get; set; }

        public LocationData()
        {
            var httpClient = _disposables.AddNew(HttpConstructor.Create());
            // The log queue uses its own HTTP client and is given the default queue size and the
            // two response codes ConnectionError and NoReceivers.
            _logsQueue = _disposables.AddNew(new SingleQueue(
                httpClient,
                IxnotroCommunicationEnvironmentConfig.DefaultQueueSize,
                new [] { ResponseCodes.ConnectionError, ResponseCodes.NoReceivers }));
        }

        public IObservable<MessageResponseModel> RunLogs()
        {
            return _logsQueue.Run();
        }

        public void InitLocationSuccess()
        {
            // Needs SetInitLocation to have been called first, since InitLocation is read without
            // a null check.
            LastInitLocation = InitLocation.GetStringContent();
        }

        public bool LocationChanged()
        {
            string aStringContent = InitLocation?.GetStringContent();
            // True while no success has been recorded (null or blank) or when the text differs.
            // For example, after the success of content "X", a new message with "X" gives false
            // and one with "Y" gives true.
            return String.IsNullOrWhiteSpace(LastInitLocation) || LastInitLocation != aStringContent;
        }

        internal void ResetLastSyncChannel()
        {
            // Makes the next SyncChannelsChanged return true, so the channel list is sent again.
            LastSyncChannels = null;
        }

        public void SyncChannelsSuccess()
        {
            try
            {
                // Errors while building the content are logged and leave the last recorded value
                // as it was.
                LastSyncChannels = SyncChannels?.GetStringContent();
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public bool SyncChannelsChanged()
        {
            string aStringContent = SyncChannels?.GetStringContent();
            return String.IsNullOrWhiteSpace(LastSyncChannels) || LastSyncChannels != aStringContent;
        }

        public void SetInitLocation(MessageInitLocation msg)
        {
            InitLocation = msg;
        }

        public void SetSyncChannels(MessageSyncChannels msg)
        {
            SyncChannels = msg;
        }

        public void SetSyncTime(MessageSyncTime syncTime)
        {
            SyncTime = syncTime;
        }

        public void SetPing(MessagePing ping)
        {
            PingMessage = ping;
        }

        internal void SetChannelStates(CloudChannelState[] i)
        {
            _subjChanelStates.OnNext(i);
        }

        internal void SetLogs(MessageLogs m)
        {
            _logsQueue.SendMessage(m);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}

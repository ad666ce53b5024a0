/*
 * Holds the latest outgoing location messages and the content of the last successful init-location
 * and sync-channels sends, which the change checks compare against. Log messages go to an owned
 * send queue, and channel-state snapshots are pushed to ObserveChannelStates subscribers.
 */
using System;
using System.Net.Http;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location
{
	internal class LocationData : IDisposable
	{
		private readonly ISingleMessageQueue _logsQueue;

		
		public MessageInitLocation InitLocation { get; private set; }

		public MessageSyncChannels SyncChannels { get; private set; }

		public MessageSyncTime SyncTime { get; private set; }

		public MessagePing PingMessage { get; private set; }

		public System.IObservable<CloudChannelState[]> ObserveChannelStates => _subjChanelStates;

		public LocationData()
		{
			// The HttpClient and the queue are added to the composite, so Dispose releases both.
			var hc = _disposables.AddNew<HttpClient>(new HttpClient());

			_logsQueue = _disposables.AddNew<SingleQueue>(
				new SingleQueue(
				hc, 
				IxnotroCommunicationEnvironmentConfig.DefaultQueueSize, 
				new[]{ResponseCodes.NoConnection, ResponseCodes.InvalidToken},
				SingleQueue.QType.OneMessageForAddress, 
				null));
		}

		private readonly CompositeTrack _disposables = new CompositeTrack();
		private readonly System.Reactive.Subjects.ISubject<CloudChannelState[]> _subjChanelStates = new System.Reactive.Subjects.Subject<CloudChannelState[]>();

		public System.IObservable<MessageResponseModel> RunLogs()
		{
			return _logsQueue.Run(4);
		}

		public void InitLocationSuccess()
		{
			// SetInitLocation must come first; with InitLocation null this line throws.
			LastInitLocation = InitLocation.GetStringContent();
		}

		public bool LocationChanged()
		{
			var current = InitLocation?.GetStringContent();
			// Blank stored content counts as changed, so the first check after construction is
			// always true.
			return string.IsNullOrWhiteSpace(LastInitLocation) || LastInitLocation != current;
		}

		private string LastInitLocation { get; set; }

		internal void ResetLastSyncChannel()
		{
			// Clearing the stored content makes the next SyncChannelsChanged return true.
			LastSyncChannels = null;
		}

		public void SyncChannelsSuccess()
		{
			try
			{
				LastSyncChannels = SyncChannels?.GetStringContent();
			}
			catch (Exception e)
			{
				// On failure the error is logged and the previously stored content stays.
				LoggerEx.Log(e);
			}
		}

		public bool SyncChannelsChanged()
		{
			var current = SyncChannels?.GetStringContent();
			// As in LocationChanged, a null current message against non-blank stored content also
			// counts as changed.
			return string.IsNullOrWhiteSpace(LastSyncChannels) || LastSyncChannels != current;
		}

		private string LastSyncChannels { get; set; }

		public void SetInitLocation(MessageInitLocation msg)
		{
			InitLocation = msg;
		}

		public void SetSyncChannels(MessageSyncChannels msg)
		{
			SyncChannels = msg;
		}

		public void SetSyncTime(MessageSyncTime syncTime) => SyncTime = syncTime;

		public void SetPing(MessagePing ping) => PingMessage = ping;

		internal void SetChannelStates(CloudChannelState[] i)
		{
			// A plain Subject does not replay, so snapshots pushed before anyone subscribes are
			// lost.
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

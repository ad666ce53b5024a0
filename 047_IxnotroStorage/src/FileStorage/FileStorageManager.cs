/*
 * Keeps one ChannelFileStorageManager per video channel and republishes their storage events as
 * one stream. Start subscribes to channel-list updates, and each list is diffed against the stored
 * keys. New channels get a manager that is fed their analytics events, converted on the common
 * scheduler. Dropped channels are removed. After each sync, the events of all current managers are
 * merged and pushed into a replay subject, and Switch makes subscribers follow only the latest
 * merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrandContract;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.FileStorage
{
	internal class FileStorageManager : DisposableBase
	{
		private readonly ISubject<IObservable<StorageEventsPack>> _subjStorPackages;
		private readonly IScheduler _commonScheduler;
		private readonly IServiceResources resources;
		private readonly DisposableDictionary<Id<ICoreChannelConfigModel>, ChannelFileStorageManager> _channelsStorages;

		/// <summary>
		/// Switch unsubscribes from the previous merged stream whenever a new one is pushed. The
		/// one-item replay lets late subscribers pick up the latest set.
		/// </summary>
		public IObservable<StorageEventsPack> ObserveStorageEvents => _subjStorPackages.Switch().ObserveOnSafe(_commonScheduler).Share();

		public FileStorageManager(IScheduler commonScheduler, IServiceResources resources)
		{
			_commonScheduler = commonScheduler;
			this.resources = resources;
			_subjStorPackages = new ReplaySubject<IObservable<StorageEventsPack>>(1);
			_channelsStorages = new DisposableDictionary<Id<ICoreChannelConfigModel>, ChannelFileStorageManager>();
		}

		/// <summary>
		/// Nothing syncs until the returned stream is subscribed, and Share keeps several
		/// subscribers on one sync per list.
		/// </summary>
		public IObservable<Unit> Start(IObservable<IVideoChannel[]> obsCollectionChanged) =>
		Observable.Merge(
			obsCollectionChanged.ObserveOnSafe(_commonScheduler)
				.DoSafe(SyncByChannels, e => e.Log())
				.Select(_ => Unit.Default))
				.Share();

		public StorageSnapshotModel GetStoredSnapshot(string chanId, int index, string cloudIndex, string cloudTime, string name, DateTime time)
		{
			var id = Id<ICoreChannelConfigModel>.NewId(chanId);
			if (!_channelsStorages.ContainsKey(id))
			{
				// An unknown channel still yields a model, with null data.
				return new StorageSnapshotModel(id, index, cloudIndex, cloudTime, time, null);
			}
			var data = _channelsStorages[id].GetStoredSnapshot(name);
			return new StorageSnapshotModel(id, index, cloudIndex, cloudTime, time, data);
		}

		private void SyncByChannels(IVideoChannel[] actualChannels)
		{
			// ToAdd items are channels, used to build managers; ToRemove items are keys, passed
			// straight to the dictionary's Remove.
			var update =
				 _channelsStorages.Keys.UpdateJoin(actualChannels, i => i, i => i.Id);

			update.ToAdd.ForEach(channel =>
			{
				IObservable<AnalyticsEventsPack> pack =
					channel.ObserveEvents
					.ObserveOnSafe(_commonScheduler)
				.Select(it =>
				{
					Guid id = new Guid(channel.Id.Value);
					var video = string.IsNullOrWhiteSpace(it.RecordingPath) ? null : new MediaStoragePack(MimeType.Video, it.RecordingName, it.RecordingStart);
					// The snapshot time falls back to the current UTC time when the pack carries
					// no events.
					var serverTime = it.Events.FirstOrDefault()?.EventTime ?? DateTime.UtcNow;
					var snapshot = string.IsNullOrWhiteSpace(it.StorageSnapshotName) ? null : new MediaStoragePack(MimeType.Image, it.StorageSnapshotName, serverTime);
					var events = it.Events.Select(e => new AnalyticsEvent(e, snapshot, video)).ToArray();
					return new AnalyticsEventsPack(events, id, it.Counters, it.TypedCounters);
				}, e => Logger.Log(e));

				var manager = ChannelFileStorageManager.Get(channel.Id, resources, pack);

				_channelsStorages.Add(channel.Id, manager);

			}, e => e.Log());

			update.ToRemove.ForEach(_channelsStorages.Remove, e => e.Log());

			// The merge is rebuilt from every remaining manager, not only the added ones, so the
			// stream pushed next fully replaces the old merge.
			var hotSubj = Observable.Merge(_channelsStorages.Container.Values.Select(i => i.ObserveStorageEvent).ToArray()).Share();
			_subjStorPackages.OnNext(hotSubj);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			_disposables.Dispose(e => e.Log());
		}

		private readonly CompositeTrack _disposables = new CompositeTrack();
	}
}

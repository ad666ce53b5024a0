/*
 * Keeps one ChannelDataRecycler per channel in step with each channel list it observes. When a
 * channel is dropped, its stored data is deleted and progress is shown as notifications. The
 * remove-media and clear-older streams of all live recyclers are merged again after every change
 * and published through replay subjects. Start's output switches to the newest merge, so it always
 * follows the current set of channels.
 */
using NotificationService.Contract;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Results;
using Loggers;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Common.Types;
using Ixnotro.Storage.Configs;

namespace Ixnotro.Storage.FileStorage
{
	public class DataRecycler
	{
		private readonly IScheduler _ctx;
		private readonly INotificationService _notificationService;
		private readonly BrandContract.IServiceResources resources;

		private readonly ISubject<IObservable<ChanIdValueRecord<MediaStoragePack[]>>> _subjRemoveMedia;
		private readonly ISubject<IObservable<ChanIdValueRecord<DateTime>>> _subjOlder;
		private readonly DisposableDictionary<Id<ICoreChannelConfigModel>, ChannelDataRecycler> _channelRecyclers;

		public DataRecycler(IScheduler ctx, INotificationService notificationService, BrandContract.IServiceResources resources)
		{
			_ctx = ctx;
			_notificationService = notificationService;
			this.resources = resources;
			_channelRecyclers = new DisposableDictionary<Id<ICoreChannelConfigModel>, ChannelDataRecycler>();
			// Replay of one lets a late subscriber get the latest merged stream, and Switch drops
			// the previous one.
			_subjRemoveMedia = new ReplaySubject<IObservable<ChanIdValueRecord<MediaStoragePack[]>>>(1);
			_subjOlder = new ReplaySubject<IObservable<ChanIdValueRecord<DateTime>>>(1);
		}

		public IObservable<DataRecyclerResult.Result> Start(IObservable<Id<ICoreChannelConfigModel>[]> observeChannels)
		{
			var track = new CompositeTrack();
			// Adding the recycler dictionary to the track ties the recyclers' lifetime to the
			// sequence returned by Start.
			track.Add(_channelRecyclers);

			// This subscription is made as soon as Start is called, not when its result is
			// subscribed to.
			observeChannels.ObserveOnSafe(_ctx)
				.Subscribe(SyncByChannels, e => LoggerEx.Log(e), track);

			return DataRecyclerResult.Result.Merge(
					ObserveRemoveMedia.Select(DataRecyclerResult.Result.ReturnWithRemoveMedia),
					ObserveOlder.Select(DataRecyclerResult.Result.ReturnWithClearData)
				)
				.FinallySafe(track.Dispose, e => LoggerEx.Log(e));
		}

		private void SyncByChannels(Id<ICoreChannelConfigModel>[] actualChannels)
		{
			// Diffs current recycler keys against the new channel list: new ids get a recycler,
			// missing ids get their data deleted (their media only if the channel asked for it).
			var res = _channelRecyclers.Keys.UpdateJoin(actualChannels, i => i, i => i);

			res.ToAdd
				.ForEach(id =>
				{
					var dataRecycler = new ChannelDataRecycler(id, resources);
					_channelRecyclers.Add(id, dataRecycler);
				}
				, e => LoggerEx.Log(e));

			res.ToRemove.ForEach(ch =>
			{
				// The recycler's folder paths are read before it is removed, since the remover
				// needs them afterwards.
				var recycler = _channelRecyclers[ch];
				var remover = new MediaRemover(ch, recycler.SnapshotPath, recycler.RecordingsPath);
				_channelRecyclers.Remove(ch);
				// Each value from the deletion is posted as a notification, and the notification
				// with the remover's FullId is cleared once deletion ends.
				remover.RemoveChannelData(ChannelStorageConfigManager.RemovesMediaOnDelete(ch.ToString())).FinallySafe(
					() => _notificationService.RemoveNotification(remover.FullId, "", 0),
					e => LoggerEx.Log(e)
					).Subscribe(
					i => _notificationService.AddNotification(i, ""), e => LoggerEx.Log(e));
			}
			, e => LoggerEx.Log(e));

			try
			{
				// Built from the recyclers left after this sync, so added and removed channels
				// take effect in the published streams.
				var observeRemoveMedia = Observable.Merge(_channelRecyclers.Container.Values.Select(i => i.ObserveRemoveMedia));
				var observeOlder = Observable.Merge(_channelRecyclers.Container.Values.Select(i => i.ObserveOlder));

				_subjRemoveMedia.OnNext(observeRemoveMedia);
				_subjOlder.OnNext(observeOlder);
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);
			}
		}

		private IObservable<ChanIdValueRecord<MediaStoragePack[]>> ObserveRemoveMedia => _subjRemoveMedia.Switch();
		private IObservable<ChanIdValueRecord<DateTime>> ObserveOlder => _subjOlder.Switch();
	}
}

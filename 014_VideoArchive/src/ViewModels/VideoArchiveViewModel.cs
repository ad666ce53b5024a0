/*
 * Connects the archive viewer's four child panels (date filter, playback, thumbnails, events list)
 * through Rx subjects and exposes channel name, loading state, header and close command to the
 * view as dependency properties. Start builds the pipeline: once storage is ready, each date
 * filter value triggers an events request on a background loop thread, and the results go to the
 * events list. Choosing an event finds its recording file and builds a playback model, and
 * thumbnail picks push new selections. Every panel's output is mapped to a Result and merged into
 * one stream, whose finally step disposes the internal subscriptions and the loop scheduler.
 */
using Ixnotro.Storage.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Joins;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.ArchivePlayer.Models;
using Ixnotro.Common.Ui.Control.VideoFilesList;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using VideoArchive.Results;
using Result = VideoArchive.Results.VideoArchiveViewModel.Result;
using PlaybackModel = Ixnotro.Common.Ui.Control.ArchivePlayer.Models.PlaybackModel;

namespace VideoArchive.ViewModels
{
	internal partial class VideoArchiveViewModel : DependencyObject
	{
		#region fields
		
		public static readonly DependencyProperty ChannelNameProperty = PropDpEx.Register("ChannelName");
		public static readonly DependencyProperty CloseCommandProperty = PropDpEx.Register("CloseCommand");
		/// <summary>
		/// Defaults to true, so the view shows loading until the first events request reports back.
		/// </summary>
		public static readonly DependencyProperty LoadingProperty = PropDpEx.Register<bool>("Loading", true);
		public static readonly DependencyProperty HeaderProperty = PropDpEx.Register("Header");

		private readonly Id<ICoreChannelConfigModel> _chanId;
		private readonly string _id;

		#endregion
		#region static private

		private void Match(Unit close, string[] delete)
		{
		}
		

		#endregion

		#region public

		public string ChannelName
		{
			get => (string)GetValue(ChannelNameProperty);
			set => SetValue(ChannelNameProperty, value);
		}

		/// <summary>
		/// Gets or sets the close command.
		/// </summary>
		/// <value>
		/// The close command.
		/// </value>
		public IObservableCommand<object> CloseCommand
		{
			get => (IObservableCommand<object>)GetValue(CloseCommandProperty);
			set => SetValue(CloseCommandProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether [loading].
		/// </summary>
		/// <value>
		/// <c>true</c> if [loading]; otherwise, <c>false</c>.
		/// </value>
		public bool Loading
		{
			get => (bool)GetValue(LoadingProperty);
			set => SetValue(LoadingProperty, value);
		}

		public string Header
		{
			get => (string)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}


		public DateFilterViewModel DateFilterViewModel { get; }
		public PlayBackPanelViewModel PlayBackPanelViewModel { get; }
		public ThumbnailsPanelViewModel ThumbnailsPanelViewModel { get; }
		public EventsListViewModel EventsListViewModel { get; }

		#endregion 

		/// <summary>
		/// Being a BehaviorSubject, it hands the current selection to each new subscriber. The
		/// initial value has no path, zero times and no event marks, the same empty model that
		/// ResetSelection and CreatePlaybackModel's fallback produce.
		/// </summary>
		private readonly BehaviorSubject<PlaybackModel> _selection = new BehaviorSubject<PlaybackModel>(new PlaybackModel("", DateTime.Now, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(0), new TimeSpan[] { }));
		public VideoArchiveViewModel(Id<ICoreChannelConfigModel> chanId)
		{
			_chanId = chanId;
			// The raw id is used for storage requests, and the typed id is passed on to the events
			// list.
			_id = chanId.Value;
			CloseCommand = new SubjectCommand<object>();
			SetValue(HeaderProperty, "ArchiveViewer");
			DateFilterViewModel = new DateFilterViewModel();
			PlayBackPanelViewModel = new PlayBackPanelViewModel();
			ThumbnailsPanelViewModel = new ThumbnailsPanelViewModel();
			EventsListViewModel = new EventsListViewModel();
		}

		#region public 

		public void ResetSelection()
		{
			_selection.OnNext(new PlaybackModel("", DateTime.Now, TimeSpan.Zero, TimeSpan.Zero, new TimeSpan[] { }));
		}

		public IObservable<Result> Start(IObservable<string> observeName, IObservable<string> observeRecordingsPath, IObservable<string> observeSnapshotPath, IStorageProvider storageProvider)
		{
			var loopSheduler = new EventLoopScheduler();
			// Captures the calling thread's context, so Start must run on the UI thread for
			// dependency property writes marshalled here to be legal.
			var mainSheduler = new SynchronizationContextScheduler(SynchronizationContext.Current);
			var compDisp = new CompositeTrack();
			// The default filter covers the 24 hours before Start was called.
			var dateFilterModel = new DateFilterModel(DateTime.Now - TimeSpan.FromDays(1), DateTime.Now);

			var onNamesChanged =
				SafeEx.DoSafe(observeName, (it) => ChannelName = it, (e) => LoggerEx.Log(e));
			var subjBringIntoRecord = new Subject<StorageEventModel>();
			var subjDateFilter = new BehaviorSubject<DateFilterModel>(dateFilterModel);

			// Pairs each event sent into subjBringIntoRecord with the recordings path and drops
			// events without a recording file name. For the rest, it looks up the file's
			// descriptor and starts playback at the event's local time. For example, an event at
			// 10:05:30 in a file dated 10:00:00 starts at 5m30s.
			var playBackModels =
				SafeEx.Select(
					SafeEx.Where(
						subjBringIntoRecord.CombineLatestRight(observeRecordingsPath, (model, path) => new { model, path }),
						it => it.model.Recording?.FileName != null, e => LoggerEx.Log(e)),
					it =>
						{
							var fullPath = Path.Combine(it.path, it.model.Recording.FileName);
							var descr = ThumbnailsPanelViewModel.GetItemForPath(fullPath);
							return CreatePlaybackModel(descr, it.model.EventTime.ToLocalTime());
						}, e => LoggerEx.Log(e));


			// Loading and timeout flags are raised on the loop thread and observed on the UI
			// scheduler before touching Loading and ErrorTimeout.
			var subjNotify = new Subject<NotifyRecord>();
			SafeEx.Subscribe(
				subjNotify.ObserveOnSafe(mainSheduler),
				i =>
					{
						Loading = i.Loading;
						EventsListViewModel.ErrorTimeout = i.Timeout;
					}, e => LoggerEx.Log(e), compDisp);

			var subjEvents = new Subject<StorageEventModel[]>();
			var eventsDisp = compDisp.AddNew(new SerialTrack());
			// Each readiness signal switches to subjDateFilter, which replays the current filter,
			// so a request is made on readiness and again on every later filter change, all on the
			// loop scheduler.
			SafeEx.Subscribe(
				SafeEx.Select(storageProvider.ObserveReady, c => subjDateFilter, e => LoggerEx.Log(e))
				.Switch()
				.ObserveOnSafe(loopSheduler), (it) =>
					{
						subjNotify.OnNext(new NotifyRecord(true, false));
						// eventsDisp is cleared before the new request is issued, and then it
						// holds that request's subscription.
						eventsDisp.Disposable = null;
						var filter = GetEventsFilter(it);
						LoggerEx.LogDebug1("REQUEST STORAGE EVENTS    th# " + Thread.CurrentThread.ManagedThreadId + "  " + filter);

						var req = storageProvider.GetEvents(_id, filter);

						eventsDisp.Disposable = req.Subscribe(
							ev =>
							{
								LoggerEx.LogDebug1("RESIVE STORAGE EVENTS    th# " + Thread.CurrentThread.ManagedThreadId + "  " + ev.Length);
								subjNotify.OnNext(new NotifyRecord(false, false));
								subjEvents.OnNext(ev);
							},
							e =>
							{
								// Only an exception whose exact type is TimeoutException sets the
								// timeout flag. No events are pushed on error, so the list keeps
								// its previous content.
								subjNotify.OnNext(new NotifyRecord(false, e.GetType() == typeof (TimeoutException)));
								LoggerEx.Log(e);
							});
					}, e => LoggerEx.Log(e), compDisp);


			// Duration updates go to the thumbnails, and playback positions select the nearest
			// event in the list. Neither case surfaces a result to the caller.
			var watchPosition = PlayBackPanelViewModel.Start(_selection, playBackModels, subjDateFilter)
				.Select(it => it.Match(
					model =>
						{
							ThumbnailsPanelViewModel.UpdateDuration(model);
							return Result.SkipReturn();
						},
					t =>
						{
							EventsListViewModel.SelectNearest(t);
							return Result.SkipReturn();
						})
				);

			// The cast requires the storage provider to also implement IArchiveDataProvider, or
			// Start throws. Delete requests pass through unchanged as Result.ReturnWithDelete.
			var resFromThumbnail = ThumbnailsPanelViewModel.Start((IArchiveDataProvider)storageProvider, observeRecordingsPath, subjDateFilter, subjBringIntoRecord)
				.Select(it => it.Match(
						path =>
							{
								ShowInFolder(path);
								return Result.SkipReturn();
							},
						model =>
							{
								// The descriptor is looked up again by path. If it is not found,
								// the date falls back to now and CreatePlaybackModel returns the
								// empty model.
								model = ThumbnailsPanelViewModel.GetItemForPath(model.Path);
								var play = CreatePlaybackModel(model, model != null ? model.Date : DateTime.Now);
								_selection.OnNext(play);
								return Result.SkipReturn();
							},
						Result.ReturnWithDelete,

						path =>
							{
								OpenFolder(path);
								return Result.SkipReturn();
							}
					)
				);
			
			// The events list is given the selected path so it can reflect the current file. The
			// events chosen in it feed subjBringIntoRecord, which drives playBackModels and the
			// thumbnails panel.
			var resFromEvents =
				EventsListViewModel.Start(_chanId, observeSnapshotPath, observeRecordingsPath, subjEvents, _selection.Select(i => i.Path))
				.Select(it => it.Match(
					model =>
						{
							subjBringIntoRecord.OnNext(model);
							return Result.SkipReturn();
						}));

			var resFromDateFilter = DateFilterViewModel.Start()
				.Select(it => it.Match(
					model =>
						{
							// One filter value both re-requests events and updates the playback
							// and thumbnail panels that share subjDateFilter.
							subjDateFilter.OnNext(model);
							return Result.SkipReturn();
						}
					)
					
				);


			return Result
				.Merge(
					resFromDateFilter,
					resFromThumbnail,
					resFromEvents,
					watchPosition,
					onNamesChanged.Select(c => Result.SkipReturn()),
					CloseCommand
						.Select(c => Result.ReturnWithClose(Unit.Default))
				)
				.FinallySafe(() =>
					{
						// Internal subscriptions are disposed before the loop scheduler they run
						// on.
						compDisp.Dispose();
						loopSheduler.Dispose();
					}, e => LoggerEx.Log(e));

		}

		#endregion

		#region private
		
		private void OpenFolder(string path)
		{
			try
			{
				// Creates the folder first so that opening it does not fail when it is missing.
				// Failures are logged and not rethrown.
				Directory.CreateDirectory(path);
				Process.Start(path);
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);	
			}
		}

		private void ShowInFolder(string path)
		{
			try
			{
				// The path is quoted so that Explorer's select switch handles paths containing
				// spaces.
				Process.Start("Explorer.exe ", "/select, \"" + path + "\"");
			}
			catch (Exception e)
			{
				LoggerEx.Log(e);
			}
		}

		private PlaybackModel CreatePlaybackModel(ArchiveFileDescriptor descr, DateTime from)
		{
			// A missing descriptor or a file absent from disk yields the empty model instead of an
			// error.
			if (descr == null || !File.Exists(descr.Path))
			{
				return new PlaybackModel("", DateTime.Now, TimeSpan.Zero, TimeSpan.Zero, new TimeSpan[] { });
			}
			var fi = new FileInfo(descr.Path);
			var time = descr.Date;
			var pos = from - time;
			// A start time before the file's date is clamped to zero, so 09:58 against a file
			// dated 10:00 plays from the start.
			pos = pos.TotalMilliseconds < 0 ? TimeSpan.Zero : pos;
			// Event times for this file name are converted to local time and offset from the
			// file's date. For example, 10:02 local in a file dated 10:00 gives a mark at 2
			// minutes.
			var events =
				EventsListViewModel.GetTimingFor(fi.Name)
					.ToArray()
					.Select(i => i.ToLocalTime() - descr.Date)
					.ToArray();

			// The duration comes from the descriptor's PhysicalDuration, read as seconds.
			var res = new PlaybackModel(
				descr.Path,
				descr.Date,
				TimeSpan.FromSeconds(descr.PhysicalDuration),
				pos,
				events);
			return res;
		}

		/// <summary>
		/// An immutable pair of flags passed from the loop thread to the UI thread.
		/// </summary>
		private class NotifyRecord
		{
			public bool Loading { get; }
			public bool Timeout { get; }

			public NotifyRecord(bool loading, bool timeout)
			{
				Loading = loading;
				Timeout = timeout;
			}
		}
		#endregion
	}
}

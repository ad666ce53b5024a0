/*
 * Builds and maintains the list of event view models shown for a channel, and tracks which event
 * is selected and which events share its recording. Start combines each new storage event array
 * with the latest snapshot directory and rebuilds Events on the SynchronizationContext that is
 * current when Start is called. An incoming selection path marks the events of that recording as
 * grouped and selects one of them. Picking an event through SelectEventCommand highlights its
 * group and emits its recording path as a result. Both highlight helpers first clear Selected and
 * Grouped on every item, so only one group is marked at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using VideoArchive.Results;
using VideoArchive.ViewModels.Models;
using Result = VideoArchive.Results.EventsListViewModel.Result;

namespace VideoArchive.ViewModels
{
	class EventsListViewModel : DependencyObject {

		public static readonly DependencyProperty ErrorTimeoutProperty = PropDpEx.Register("ErrorTimeout");
		public static readonly DependencyProperty SelectionProperty = PropDpEx.Register("Selection");

		private void Match( StorageEventModel recordPath ) {
		}

		public FastObservableCollection<EventViewModel> Events { get; }
		public IObservableCommand<EventViewModel> SelectEventCommand { get; }

		public EventViewModel Selection {
			get => (EventViewModel) GetValue(SelectionProperty);
			set => SetValue(SelectionProperty, value);
		}

		public bool ErrorTimeout {
			get => (bool) GetValue(ErrorTimeoutProperty);
			set => SetValue(ErrorTimeoutProperty, value);
		}
		public EventsListViewModel() {
			Events = new FastObservableCollection<EventViewModel>();
			SelectEventCommand = new SubjectCommand<EventViewModel>();
		}
		public IObservable<Result> Start(
			Id<ICoreChannelConfigModel> channelId,
			IObservable<string> observeSnapDir,
			IObservable<string> observeRecDir,
			IObservable<StorageEventModel[]> observeEvents,
			IObservable<string> observeSelection
		) {
			EventLoopScheduler scheduler = new EventLoopScheduler();
			var o = observeEvents.CombineLatestRight( observeSnapDir, ( events, path ) => new { events, path } ).ObserveOnSafe( SynchronizationContext.Current ).DoSafe( it =>
			{
				// Events with no recording file name are dropped, and sorting by EventTime
				// descending puts the newest event first; SelectNearest and HighlightByPath rely
				// on this order.
				EventViewModel[] es =
					it
						.events
						.OrderByDescending( i => i.EventTime )
						.Where( i => !String.IsNullOrWhiteSpace( i.Recording?.FileName ) )
						.Select( e =>
						{
							// The metadata sidecar sits in the snapshot directory as "<snapshot
							// file name>_<object number>.meta", e.g. snapshot "a.jpg" with object
							// 3 gives "a.jpg_3.meta"; if it is missing or fails to read, meta
							// stays null and the event is still listed.
							FileInfo file = new FileInfo( Path.Combine( it.path, $"{e?.Snapshot?.FileName}_{e?.ObjectNumber}.meta" ) );
							EventModel    meta     = null;
							if ( file.Exists ) {
								try {
									meta = File.ReadAllText( file.FullName )?.Deserialize<EventModel>();
								}

								catch( Exception x ) {
									$"{Environment.NewLine}{Environment.NewLine}ERROR!!!{Environment.NewLine}{x.Message}{Environment.NewLine}".Log();
								}
							}
							return
								new EventViewModel(
									e,
									meta,
									it.path,
									SelectEventCommand
								);
						} )
						.ToArray();
				// Each emission replaces the whole list rather than merging into it.
				Events.Clear();
				Events.AddCollection( es );
			}, e => e.Log() );
			var t = observeSelection.DoSafe<string>( async( it ) =>
			{
				// Because the list is newest first, LastOrDefault selects the oldest event of the
				// matching recording.
				var h = HighlightByPath( it ).LastOrDefault();
				if ( h != null ) {
					h.Selected = true;
					await SetSelection( h );
				}
			}, e => e.Log() );
			// Only the select command yields a real result; the other streams are mapped to skip
			// results so their side effects run while the merged stream is subscribed.
			return
				Result.Merge(
					new [] {
						t.Select( _ => Result.SkipReturn() ),
						SelectEventCommand.Select( it =>
						{
							HighlightByEvent( it );
							SetValue( SelectionProperty, it );
							return Result.ReturnWithRecordPath( it.Model );
						} ),
						o.Select( _ => Result.SkipReturn() )
					}
				)
					.FinallySafe( scheduler.Dispose, e => e.Log() );
		}
		/// <summary>
		/// Clearing to null before assigning makes the property change even when the same event is
		/// chosen again, because a DependencyProperty raises no change for an equal value.
		/// </summary>
		private async Task SetSelection( EventViewModel ev ) {
			SetValue( SelectionProperty, null );
			await Task.Delay( 1 );
			SetValue( SelectionProperty, ev );
			await Task.Delay( 1 );
		}
		public async void SelectNearest( DateTime arg ) {
			// With events newest first, SkipWhile passes events more than one second after arg and
			// TakeWhile then takes those within one second either way; for arg 10:00:00 and events
			// 10:00:05, 10:00:00.8 and 09:59:59.5, the result is 10:00:00.8.
			var e = Events.SkipWhile( i => i.EventTime - arg > TimeSpan.FromSeconds( 1 ) ).TakeWhile( i => ( i.EventTime - arg ).Duration() <= TimeSpan.FromSeconds( 1 ) ).FirstOrDefault();
			if ( e != null ) {
				HighlightByEvent( e );
				await SetSelection( e );
			}
		}
		private EventViewModel[] HighlightByPath( string path ) {
			Events.ForEach( i =>
			{
				i.Selected = false;
				i.Grouped  = false;
			} );
			if ( String.IsNullOrWhiteSpace( path ) )
				return new EventViewModel[] {};
			// Only the file name part of the path is compared with each event's RecordingName.
			var fi = new FileInfo( path );
			return
				Events
					.Where( i => i.RecordingName == fi.Name )
					.Select( i =>
					{
						i.Grouped = true;
						return i;
					} )
					.ToArray();
		}
		private void HighlightByEvent( EventViewModel ev ) {
			Events.ForEach( i =>
			{
				i.Grouped  = false;
				i.Selected = false;
			} );
			Events.Where( i => i.RecordingName == ev.RecordingName ).ForEach( i => { i.Grouped = true; }, e => e.Log() );
			ev.Selected = true;
		}
		/// <summary>
		/// Returns each distinct event time recorded for the given recording name.
		/// </summary>
		public DateTime[] GetTimingFor( string name ) {
			return Events.Where(it => it.RecordingName == name).Select(it => it.EventTime).Distinct().ToArray();
		}
	}
}

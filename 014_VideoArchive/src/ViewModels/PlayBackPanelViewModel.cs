/*
 * Holds the current PlaybackModel and turns player feedback into results. Start merges several
 * streams: the two model streams assign PlaybackModel, and a filter change resets it to an empty
 * model with an empty path, the current time and zero spans; all three emit only skip results. A
 * duration report from UpdateDurationCommand is paired with the path of the model current at that
 * moment, and SelectTimeCommand forwards the chosen time as a result.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui.Control.ArchivePlayer.Models;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Loggers;
using UtilsDisposables;
using UtilsWpf;
using VideoArchive.Results;
using VideoArchive.ViewModels.Models;
using DateFilterModel = Ixnotro.Common.Ui.Control.VideoFilesList.Models.DateFilterModel;
using Result = VideoArchive.Results.PlayBackPanelViewModel.Result;

namespace VideoArchive.ViewModels
{
	class PlayBackPanelViewModel : DependencyObject {

		public static readonly DependencyProperty PlaybackModelProperty = PropDpEx.Register("PlaybackModel");

		private void Match( MediaDurationModel update, DateTime onSelect ) {
		}

		public PlaybackModel PlaybackModel {
			get => (PlaybackModel) GetValue(PlaybackModelProperty);
			set => SetValue(PlaybackModelProperty, value);
		}

		/// <summary>
		/// The reported duration carries PlaybackModel.Path read when the command fires, so it
		/// belongs to whichever model was assigned last.
		/// </summary>
		public IObservableCommand<TimeSpan> UpdateDurationCommand { get; }
		public IObservableCommand<DateTime> SelectTimeCommand { get; }

		public PlayBackPanelViewModel() {
			UpdateDurationCommand = new SubjectCommand<TimeSpan>();
			SelectTimeCommand = new SubjectCommand<DateTime>();
		}
		public IObservable<Result> Start(
			IObservable<PlaybackModel> selection,
			IObservable<PlaybackModel> observeSelectEvent,
			IObservable<DateFilterModel> observeFilter
		) {
			var i = selection.DoSafe<PlaybackModel>( model => { SetValue( PlaybackModelProperty, model ); }, e => e.Log() );
			var m = observeSelectEvent.DoSafe<PlaybackModel>( model => { SetValue( PlaybackModelProperty, model ); }, e => e.Log() );
			return
				Result.Merge(
					new [] {
						observeFilter
							.DoSafe<DateFilterModel>( _ =>
							{
								SetValue( PlaybackModelProperty, new PlaybackModel( "", DateTime.Now, TimeSpan.Zero, TimeSpan.Zero, new TimeSpan[0] ) );
							}, e => e.Log() )
							.Select( _ => Result.SkipReturn() ),
						UpdateDurationCommand.Select( it => Result.ReturnWithUpdate( new MediaDurationModel( PlaybackModel.Path, it ) ) ),
						i.Select( _ => Result.SkipReturn() ),
						m.Select( _ => Result.SkipReturn() ),
						SelectTimeCommand.Select( Result.ReturnWithOnSelect )
					}
				);
		}
	}
}

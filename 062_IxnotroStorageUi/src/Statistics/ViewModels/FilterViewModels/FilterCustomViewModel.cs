/*
 * Edits a custom From/To date range and merges all of its commands into one stream of results.
 * Start snapshots the range as a backup. The set commands change From or To, fill copies the
 * backup back, and clear and apply commit the current values to it. Only apply yields a result
 * that carries the range; every other command yields a skip result.
 */
using System;

using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels;

using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using static Loggers.LoggerEx;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
	using System.Reactive.Linq;
	using System.Threading;
	using System.Windows;

	using JetBrains.Annotations;

	internal class FilterCustomViewModel : DependencyObject
	{
		/// <summary>
		/// The default is computed once, when the type is initialized, so a new instance starts
		/// three hours before that moment rather than before its own creation; To's default is
		/// likewise fixed at that moment.
		/// </summary>
		public static readonly DependencyProperty FromProperty =
			PropDpEx.Register("From", DateTime.Now.AddHours(-3));

		public static readonly DependencyProperty ToProperty =
			PropDpEx.Register("To", DateTime.Now);

		/// <summary>
		/// The last committed range, first set by Start; the fill command copies it back into From
		/// and To, discarding any edits made since.
		/// </summary>
		[CanBeNull] private DateTime _fromBackup;
		[CanBeNull] private DateTime _toBackup;

		public FilterCustomViewModel()
		{
			ClearCacheCommand = new SubjectCommand<object>();
			FillCacheCommand = new SubjectCommand<object>();
			ApplyFilterCommand = new SubjectCommand<object>();
			SetFromCommand = new SubjectCommand<DateTime>();
			SetToCommand = new SubjectCommand<DateTime>();
		}
		public DateTime From
		{
			get => (DateTime) GetValue(FromProperty);
			set => SetValue(FromProperty, value);
		}
		public DateTime To
		{
			get => (DateTime) GetValue(ToProperty);
			set => SetValue(ToProperty, value);
		}
		public IObservableCommand<object> ClearCacheCommand { get; }
		public IObservableCommand<object> FillCacheCommand { get; }
		public IObservableCommand<object> ApplyFilterCommand { get; }
		public IObservableCommand<DateTime> SetFromCommand { get; }
		public IObservableCommand<DateTime> SetToCommand { get; }
		public IObservable<Results.FilterCustomViewModel.Result> Start()
		{
			// Because the snapshot is taken here, a fill that comes before any clear or apply
			// returns the range that was shown when Start ran.
			_fromBackup = From;
			_toBackup = To;

			var fillCacheSubscription = FillCacheCommand
				.DoSafe(_ =>
				{
					From = _fromBackup;
					To = _toBackup;
				}, 
				e => e.Log());

			// Throttle lets a burst of clear commands through only as its last item, after 1 ms of
			// quiet, and then hands that item to the synchronization context captured when Start
			// ran; From and To belong to a DependencyObject, which can be read only on its own
			// thread.
			var clearCacheSubscription = ClearCacheCommand
				.Throttle(TimeSpan.FromMilliseconds(1))
				.ObserveOnSafe(SynchronizationContext.Current)
				.DoSafe(_ =>
				{
					_fromBackup = From;
					_toBackup = To;
				},
				e => e.Log());

			var setFromSubscription = SetFromCommand
				.DoSafe(time =>
				{
					From = time;
				},
				e => e.Log());

			var setToSubscription = SetToCommand
				.DoSafe(time =>
				{
					To = time;
				},
				e => e.Log());

			// Applying also commits the range as the new backup, so a later fill restores the
			// applied values instead of older ones.
			var applySubscription = ApplyFilterCommand
				.Select(_ =>
				{
					_fromBackup = From;
					_toBackup = To;
					return new DateTimeFilterData(From, To);
				},
				e => e.Log());
			// Every command maps to some result, so one subscriber observes all of them.
			return Results.FilterCustomViewModel.Result.Merge(new[]
			{
				fillCacheSubscription.Select(_ => Results.FilterCustomViewModel.Result.SkipReturn()),
				clearCacheSubscription.Select(_ => Results.FilterCustomViewModel.Result.SkipReturn()),
				setFromSubscription.Select(_ => Results.FilterCustomViewModel.Result.SkipReturn()),
				setToSubscription.Select(_ => Results.FilterCustomViewModel.Result.SkipReturn()),
				applySubscription.Select(Results.FilterCustomViewModel.Result.ReturnWithApplyDateTimeFilter)
			});
		}
		private void Match([NotNull] DateTimeFilterData applyDateTimeFilter) { }
	}
}

/*
 * Lists one quick filter per EQuickFilters value, with the first one selected, and turns each
 * chosen item into a date range expressed in UTC. Start returns a stream in which each command
 * sets SelectedFilter and yields an apply result. Convert builds that result's range from the
 * local clock at the moment the command arrives, so repeating the same choice later gives a
 * different range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;

using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

using static Loggers.LoggerEx;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
	using System.Reactive.Linq;
	using System.Windows;

	using JetBrains.Annotations;

	internal class FilterQuickViewModel : DependencyObject
	{
		public static readonly DependencyProperty SelectedFilterProperty =
			PropDpEx.Register(nameof(SelectedFilter));

		public FilterQuickItemViewModel SelectedFilter
		{
			get => (FilterQuickItemViewModel) GetValue(SelectedFilterProperty);
			set => SetValue(SelectedFilterProperty, value);
		}
		public ICollection<FilterQuickItemViewModel> QuickFilters { get; }
		public IObservableCommand<FilterQuickItemViewModel> SetFilterCommand { get; }
		public FilterQuickViewModel()
		{
			SetFilterCommand = new SubjectCommand<FilterQuickItemViewModel>();
			// Each item's id is the enum member's integer value, which Convert casts back to
			// choose the range.
			QuickFilters = Enum.GetValues(typeof(EQuickFilters))
				.OfType<EQuickFilters>()
				.Select(it => new FilterQuickItemViewModel { Name = it.ToString(), Id = (int) it })
				.ToList();
			// The first enum value is selected initially; the selection is null if the enum has no
			// members.
			SelectedFilter = QuickFilters.FirstOrDefault();
		}
		public IObservable<Results.FilterQuickViewModel.Result> Start()
		{
			// SelectedFilter is set from the command value, and the next step converts that same
			// value into the range it emits.
			var setFilterSubscription = SetFilterCommand.DoSafe(it => { SelectedFilter = it; }, e => e.Log());
			return Results.FilterQuickViewModel.Result.Merge(new[]
			{
				setFilterSubscription.Select(it => Results.FilterQuickViewModel.Result.ReturnWithApplyDateTimeFilter(Convert(it)), e => e.Log())
			});
		}
		private void Match([NotNull] DateTimeFilterData applyDateTimeFilter) { }
		private DateTimeFilterData Convert(FilterQuickItemViewModel model)
		{
			switch ((EQuickFilters) model.Id)
			{
				case EQuickFilters.Now:
				{
					// The range is six hours centred on the current moment; for example, at 12:00
					// local it covers 09:00 to 15:00, and both ends are converted to UTC.
					var from = DateTime.Now.AddHours(-3).ToUniversalTime();
					var to = DateTime.Now.AddHours(3).ToUniversalTime();
					return new DateTimeFilterData(from, to);
				}
				case EQuickFilters.Today:
				{
					// The range runs from local midnight of the current day up to now.
					var from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
					var to = DateTime.Now.ToUniversalTime();
					return new DateTimeFilterData(from, to);
				}
				case EQuickFilters.Yesterday:
				{
					// The range covers 00:00:00 through 23:59:59 local time on the previous
					// calendar day.
					var from = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
					var to = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, 23, 59, 59, DateTimeKind.Local).ToUniversalTime();
					return new DateTimeFilterData(from, to);
				}
				case EQuickFilters.Week:
				{
					// The range starts at the week start that DateTimeEx computes with Monday as
					// the first day, and ends now.
					var from = DateTimeEx.StartOfWeek(DateTime.Now, DayOfWeek.Monday).ToUniversalTime();
					var to = DateTime.Now.ToUniversalTime();
					return new DateTimeFilterData(from, to);
				}
				case EQuickFilters.Month:
				{
					// The range starts at local midnight on day 1 of the current month, whichever
					// day of the month it is now.
					var from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
					var to = DateTime.Now.ToUniversalTime();
					return new DateTimeFilterData(from, to);
				}
				// Any id without a case above, including values outside the enum, gets a range
				// from the fixed local start built here up to now.
				default:
				{
					var from = new DateTime(2019, 1, 1, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
					var to = DateTime.Now.ToUniversalTime();
					return new DateTimeFilterData(from, to);
				}
			}
		}
	}
}

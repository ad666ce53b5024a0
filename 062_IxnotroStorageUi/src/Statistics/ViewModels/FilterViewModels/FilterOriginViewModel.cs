/*
 * Offers a choice of origins: an "All" entry with id -1 comes first, followed by one entry per
 * OriginsModels value. Start restores the selection from the stored id and returns a stream in
 * which each origin command becomes an apply-origin result holding the array of origins to filter
 * on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

using Ixnotro.Common.Models;
using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels;

using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

using static Loggers.LoggerEx;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
	using System;
	using System.Reactive.Linq;
	using System.Windows;

	using JetBrains.Annotations;

	internal class FilterOriginViewModel : DependencyObject
	{
		public static readonly DependencyProperty SelectedOriginProperty =
			PropDpEx.Register(nameof(SelectedOrigin));

		/// <summary>
		/// -1 is the id of the "All" entry, so Start selects that entry unless this value is
		/// changed.
		/// </summary>
		private int _storedOrigin = -1;
		public FilterOriginViewModel()
		{
			SetOriginCommand = new SubjectCommand<FilterOriginItemViewModel>();
			// Each id is the enum member's integer value, which lets Start cast it back to the
			// member.
			Origins = Enum.GetValues(typeof(OriginsModels))
				.OfType<OriginsModels>()
				.Select(it => new FilterOriginItemViewModel { Name = it.ToString(), Id = (int) it })
				.StartWith(new FilterOriginItemViewModel { Name = "All", Id = -1 }).ToList();
		}
		public FilterOriginItemViewModel SelectedOrigin
		{
			get => (FilterOriginItemViewModel) GetValue(SelectedOriginProperty);
			set => SetValue(SelectedOriginProperty, value);
		}
		public IObservableCommand<FilterOriginItemViewModel> SetOriginCommand { get; }
		public ICollection<FilterOriginItemViewModel> Origins { get; }
		public IObservable<Results.FilterOriginViewModel.Result> Start()
		{
			// FirstOrDefault leaves the selection null if no item has the stored id.
			SelectedOrigin = Origins.FirstOrDefault(it => it.Id == _storedOrigin);

			// "All" expands to every origin.
			var setOriginSubscription = SetOriginCommand
				.Select(it => it.Id == -1 
						? new[]
						{
							OriginsModels.Unknown,
							OriginsModels.Vehicle,
							OriginsModels.Pedestrian,
							OriginsModels.Face
						}
						: new[] { (OriginsModels)it.Id },
					e => e.Log());

			// Each command produces exactly one result; for example, the item whose Id equals
			// (int)OriginsModels.Face yields a one-element array.
			return Results.FilterOriginViewModel.Result.Merge(new[]
			{
				setOriginSubscription.Select(Results.FilterOriginViewModel.Result.ReturnWithApplyOrigin)
			});
		}
		private void Match([NotNull] OriginsModels[] applyOrigin) { }
	}
}

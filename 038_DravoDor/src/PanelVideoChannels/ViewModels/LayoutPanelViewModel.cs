/*
 * Hosts the video channel panel and switches it between the grid view and the full-size view. Each
 * mode's result stream is pushed into a subject, and Switch keeps only the newest one subscribed.
 * Disposing the old stream runs its cleanup, so a full-size view sends its Hide context. A channel
 * result from the grid opens full size, and a double-click result from full size goes back to the
 * grid with the same inputs. CurrentLayout is set to whichever view model is active.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using DravoDor.Configs;
using DravoDor.PanelVideoChannels.Models;
using DravoDor.Results;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = DravoDor.Results.LayoutPanelViewModel.Result;

namespace DravoDor.PanelVideoChannels.ViewModels
{
	internal class LayoutPanelViewModel : DependencyObject
	{
		public static readonly DependencyProperty CurrentLayoutProperty = PropDpEx.Register(nameof(CurrentLayout));

		public LyoutPanel CurrentLayout
		{
			get { return (LyoutPanel)GetValue(CurrentLayoutProperty); }
			set { SetValue(CurrentLayoutProperty, value); }
		}

		// обобщенный вариант данных объекта
		private readonly ILorvetiaEngine _engine;
		private readonly IObservable<Ixnotro.Core.Interfaces.Records.ChanIdValueRecord<bool>> _observeHighlighted;

		// контроллер сообщает вышестоящим компонентам об обновлении
		// логики отображения панели видеоканалов (полно экран и несколько экранов)
		private readonly BehaviorSubject<IObservable<Result>> _obsResults = new BehaviorSubject<IObservable<Result>>(null);

		public LayoutPanelViewModel(ILorvetiaEngine engine, IObservable<Ixnotro.Core.Interfaces.Records.ChanIdValueRecord<bool>> observeHighlighted)
		{
			_engine = engine;
			_observeHighlighted = observeHighlighted;
		}

		private void Match(SwapModel swap, Ixnotro.Core.Interfaces.Records.ChanIdValueRecord<Guid> showVideoArchive, Id<ICoreChannelConfigModel> remove)
		{
		}

		public IObservable<Result> Start(long ownerHandle, 
			MenuItemModel[] items,
			IObservable<Id<ICoreChannelConfigModel>> createUiPanel,
			IObservable<Id<ICoreChannelConfigModel>> removeUiPanel,
			IObservable<Models.VideoChannelsPresenter.LayoutRecord> obsData)
		{
			Console.WriteLine("UI -> Start LayoutPanelViewModel");

			// The grid stream is pushed before anyone subscribes; the subject replays its latest
			// value, so the Switch below still receives it.
			_obsResults.OnNext(StartPanels(ownerHandle, items, createUiPanel, removeUiPanel, obsData));

			// Each new inner stream replaces the previous one, whose subscription is disposed.
			IObservable<Result> withSwitch = _obsResults.Where(it => it is not null).Switch();

			return Result.Merge(withSwitch);
		}

		public IObservable<Result> StartPanels(long ownerHandle,
			MenuItemModel[] items,
			IObservable<Id<ICoreChannelConfigModel>> createUiPanel,
			IObservable<Id<ICoreChannelConfigModel>> removeUiPanel,
			IObservable<Models.VideoChannelsPresenter.LayoutRecord> obsData)
		{
			Console.WriteLine("UI -> StartPanels");

			var vm = new ChannelsPanelViewModel(_engine, _observeHighlighted);
			// CurrentLayout changes as soon as the mode is built, before its stream is subscribed.
			CurrentLayout = vm;

			var withSomeFurther = vm.Start
			(ownerHandle,
			 items,
			 createUiPanel,
			 removeUiPanel,
			 obsData)
			.Select(it =>
			{
				// Swap and archive results pass upward, a channel id switches to full size, and
				// the last case is skipped.
				var sub1 = it.Match(swap =>
				{
					return Result.ReturnWithSwap(swap);
				}, Result.ReturnWithShowVideoArchive, chanId =>
				{
					// Emitting from inside this handler makes Switch drop this grid stream and
					// subscribe to the full-size one.
					_obsResults.OnNext(StartFullScreen(ownerHandle, chanId, items, createUiPanel, removeUiPanel, obsData));

					return Result.SkipReturn();

				}, _ =>
				{
					return Result.SkipReturn();
				});

				return sub1;
			},
			(Exception e) => Loggers.LoggerEx.Log(e));

			return withSomeFurther;
		}

		public IObservable<Result> StartFullScreen(long ownerHandle,
			Id<ICoreChannelConfigModel> chanId,
			MenuItemModel[] items,
			IObservable<Id<ICoreChannelConfigModel>> createUiPanel,
			IObservable<Id<ICoreChannelConfigModel>> removeUiPanel,
			IObservable<Models.VideoChannelsPresenter.LayoutRecord> obsData)
		{
			Console.WriteLine("UI -> StartFullScreen");

			var vm = new FullSizeViewModel();
			CurrentLayout = vm;

			return vm.Start(ownerHandle,
							 _engine,
							 chanId,
							 items,
							 createUiPanel,
							 removeUiPanel,
							 obsData,
							 _observeHighlighted)
					.Select(it =>
					{
						// Here the third case returns to the grid and the fourth, remove, is
						// passed upward.
						var sub1 = it.Match(swap => Result.ReturnWithSwap(swap), Result.ReturnWithShowVideoArchive,
						 i =>
						 {
							 _obsResults.OnNext(StartPanels(ownerHandle, items, createUiPanel, removeUiPanel, obsData));

							 return Result.SkipReturn();
						 }, Result.ReturnWithRemove);

						return sub1;
					},
					(Exception e) => Loggers.LoggerEx.Log(e));
		}
	}
}

/*
 * Shows one video channel full size and reports, as a stream of layout results, when the view
 * should go back to the grid, remove the channel or open its archive. Start merges several streams
 * into that one result stream. The panel array and layout info are captured locals: the config
 * stream replaces them on each record, and the add, remove and channel-collection handlers read
 * them. Executing SetHandleCommand with a window handle sends a Show context to the channel. When
 * the merged stream ends or its subscription is disposed, a Hide context is sent.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Results;
using DravoDor.Configs;
using DravoDor.PanelVideoChannels.Models;
using DravoDor.Results;
using DravoDor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using LayoutResult = DravoDor.Results.LayoutResults.Result;

namespace DravoDor.PanelVideoChannels.ViewModels
{
	// фуллскриновый вариант галереи видеоканалов
	internal class FullSizeViewModel : LyoutPanel
	{
		public IObservableCommand<long> SetHandleCommand { get; }

		public FullSizeViewModel()
		{
			SetHandleCommand = new SubjectCommand<long>(0L);
		}

		public IObservable<LayoutResult> Start(long owner, ILorvetiaEngine engine,
			Id<ICoreChannelConfigModel> chanId,
			MenuItemModel[] menuItems,
			IObservable<Id<ICoreChannelConfigModel>> addUiPanel,
			IObservable<Id<ICoreChannelConfigModel>> removeUiPanel,
			IObservable<Models.VideoChannelsPresenter.LayoutRecord> obsData,
			IObservable<Ixnotro.Core.Interfaces.Records.ChanIdValueRecord<bool>> observeHighlighted)
		{
			// The extra menu item goes at index 0 so it comes first in the menu sent with the Show
			// context; the caller's array is copied into the list, not changed.
			var reduceLiveView = new MenuItemModel(Guid.Empty, "TReduceLiveView", "ReduceLiveViewIcon");
			var mlist = new List<MenuItemModel>(menuItems);
			mlist.Insert(0, reduceLiveView);

			var channel = engine.GetVideoChannel(chanId);
			// Until obsData emits, add and remove work on this empty array and the default layout
			// info.
			var models = new UiChannelConfigModel[0];
			LayoutInf layoutInf = LayoutFactory.Instance.GetDefaultLayoutInfo();
			// Adding a panel changes the layout through the factory but yields SkipReturn, so the
			// full-size view stays open.
			var withAddUiPanel = addUiPanel.Select(id =>
			{
				LayoutFactory.Instance.AddPanel(new DropOnGridData(id), models, layoutInf);

				return LayoutResult.SkipReturn();
			});

			var withRemoveUiPanel = removeUiPanel.Select(id =>
			{
				LayoutFactory.Instance.RemovePanel(id, models, layoutInf);

				return LayoutResult.SkipReturn();
			});

			// The first record is the current state at entry, so only later records are considered;
			// whether they send the view back to the grid is decided by the change detection below.
			var withUiPanelChanged = obsData.Skip(1).Select(it =>
			{
				return LayoutResult.SkipReturn();
			});

			// Each handle executed through the command sends a Show context with that handle, the
			// owner and the menu; any exception is logged.
			IObservable<long> withChangeOwnerChanged = SetHandleCommand.DoSafe(it =>
																		{
																			SetChannelContext(channel, VideoContextType.Show, it, owner, mlist.ToArray());
																		},
																		(Exception e) =>
																		{
																			Loggers.LoggerEx.Log(e);
																		});

			// Panels are compared element by element and layout info with !=, and both are stored
			// before returning, so each record is compared with the one before it. Skip(1) drops
			// the first result, which compares against the starting empty array. Example: records
			// with 4, 4 and then 5 panels under the same layout give skip, then
			// ReturnWithDoubleClick(chanId).
			var withChangedStyleChanged = obsData.Select(it =>
			{
				var newModels = LayoutFactory.Instance.GetPanels(it.Config);

				bool isModelChanged = !models.ArrayEquals(newModels, (f, s) => f.Equals(s));

				models = newModels;

				bool isLayoutInfoChanged = LayoutFactory.Instance.GetLayoutInfo(it.Config) != layoutInf;

				layoutInf = LayoutFactory.Instance.GetLayoutInfo(it.Config);

				return isLayoutInfoChanged || isModelChanged; // если меняется config layourt он автоматом переходит в оконый режим
			},
			(Exception e) => Loggers.LoggerEx.Log(e))
			.Skip(1)
			.Select(it => it ? LayoutResult.ReturnWithDoubleClick(chanId) : LayoutResult.SkipReturn(),
				(Exception e) => Loggers.LoggerEx.Log(e));
			// ReSharper disable once SimilarAnonymousTypeNearby
			var withChannelsChanged = engine.ObserveCollectionChanged
				.Where(i => i.All(c => c.Id != chanId))
				.Select(_ =>
				{
					// The Where passes a notification when no item in it has this channel's id, an
					// empty one included; the panel is then removed from the layout without
					// leaving the view.
					LayoutFactory.Instance.RemovePanel(chanId, models, layoutInf);
					return LayoutResult.SkipReturn();
				},
				(Exception e) => Loggers.LoggerEx.Log(e));
			// Channel requests are delivered on the synchronization context that is current when
			// Start runs.
			var withEngineStateChanged = channel.ObserveChannelRequest.ObserveOnSafe(SynchronizationContext.Current);

			// In the merge, only config changes and channel requests can produce results other
			// than SkipReturn.
			return LayoutResult.Merge(
					withUiPanelChanged,
					withChangedStyleChanged,
					withChangeOwnerChanged.Select(_ => LayoutResult.SkipReturn()),
					withChannelsChanged,
					withAddUiPanel,
					withRemoveUiPanel,
					withEngineStateChanged.Select(it =>
					{
						// The four request cases map in order to double-click, remove, archive
						// with the service id paired to this channel, and skip.
						return it.Match(_ =>
						{
							return LayoutResult.ReturnWithDoubleClick(chanId);
						}, _ =>
						{
							return LayoutResult.ReturnWithRemove(chanId);
						}, serviceId =>
						{
							return LayoutResult.ReturnWithShowVideoArchive(new Ixnotro.Core.Interfaces.Records.ChanIdValueRecord<Guid>(chanId, serviceId));
						}, _ =>
						{
							return LayoutResult.SkipReturn();
						});

					}))
					.FinallySafe(() => 
					{
						// Handle 0 and an empty menu go with Hide, ending the Show context set
						// through the command.
						SetChannelContext(channel, VideoContextType.Hide, 0, owner, new MenuItemModel[0]);
					},
					(Exception e) =>
					{
						Loggers.LoggerEx.Log(e);
					});
		}

		private void SetChannelContext(IVideoChannel channel, VideoContextType cont, long handle, long owner, MenuItemModel[] items)
		{
			channel.SetVideoPipeContext(new VideoPipeContext(cont, handle, items, owner));
		}
	}
}

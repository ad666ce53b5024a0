using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelServiceChannels.ViewModels;
using DravoDor.PanelServiceChannels.Views;
using ValvoNia.Interfaces;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using Result = DravoDor.Results.ServiceChannelsPresenter.Result;

namespace DravoDor.PanelServiceChannels
{
    /// <summary>
    /// Shows the channel list in its host and passes the list's requests on; a delete is first
    /// confirmed, with the choice whether the channel's recordings go too.
    /// </summary>
    public class ServiceChannelsPresenter
    {
        private readonly ILorvetiaService _service;
        private readonly IObservable<LocationPermissionFlags[]> _obsPermissions;
        private readonly IScheduler _ctx;

        public ServiceChannelsPresenter(ILorvetiaService service, IObservable<LocationPermissionFlags[]> obsPermissions, IScheduler ctx)
        {
            _service = service;
            _obsPermissions = obsPermissions;
            _ctx = ctx;
        }

        /// <summary>
        /// The list follows the engine's channel collection for as long as the result is
        /// subscribed; unsubscribing takes the view out of the host.
        /// </summary>
        public IObservable<Result> Start(IVideoPanelConfigManager ipanelConfMngr, IWindowContentPresenter iPresenter,
            MenuItemModel[] items, ILicenseManager licManager)
        {
            var engine = _service.GetEngine();
            var viewModel = new ServiceChannelsPanelViewModel(engine, licManager, _ctx);
            var view = new ServiceChannelsPanelControl {DataContext = viewModel};
            var viewDisp = iPresenter.ShowView(view);

            return viewModel
                .Start(ipanelConfMngr, engine.ObserveCollectionChanged, _obsPermissions, items)
                .Select(it => it.Match(
                    id => ConfirmDelete(iPresenter, id),
                    Result.ReturnWithAddToView,
                    Result.ReturnWithRemoveFromView,
                    Result.ReturnWithShowSettings,
                    Result.ReturnWithHighlighted,
                    Result.ReturnWithShowStatistics), e => LoggerEx.Log(e))
                .Where(it => !(it is Result.SkipResult))
                .FinallySafe(viewDisp.Dispose, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// No (or closing the dialog) keeps the channel; yes deletes it, its recordings only when
        /// that box was ticked.
        /// </summary>
        private static Result ConfirmDelete(IContentPresenter iPresenter, Id<ICoreChannelConfigModel> id)
        {
            var removeMedia = new ChooseViewModel(true, Application.Current.TryFindResource("DeleteRecordings")?.ToString(), false, false);
            var dlg = new ChooseDialog
            {
                Title = Application.Current.TryFindResource("RemoveChannel")?.ToString(),
                Caption = Application.Current.TryFindResource("ChooseAction")?.ToString(),
                Items = new[] {removeMedia}
            };
            if (!iPresenter.ShowModal<bool>(dlg))
                return Result.SkipReturn();
            return Result.ReturnWithDelete(new ChanIdValueRecord<bool>(id, removeMedia.Value));
        }
    }
}

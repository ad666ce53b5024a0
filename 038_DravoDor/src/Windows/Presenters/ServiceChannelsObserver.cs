/*
 * Runs the service channels presenter and turns each of its results into a PanelsResult.Result.
 * Delete and channel-settings requests are handled here directly against the engine and then
 * become SkipReturn. Requests to create or remove a UI panel, to highlight, or to show a dialog
 * are passed on to the caller. The Match branches are positional, so their order must follow the
 * order of cases in the presenter's result type.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using DravoDor.PanelServiceChannels;
using DravoDor.PanelServiceChannels.Models;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.Results;
using ServiceChannelsPresenter = DravoDor.PanelServiceChannels.ServiceChannelsPresenter;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Timers;
using ValvoNia.Interfaces;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.Windows.Presenters
{
    class ServiceChannelsObserver
    {
        private readonly ServiceChannelsPresenter _presenterServiceChannels;
        private readonly ILorvetiaService _service;

        public ServiceChannelsObserver(ILorvetiaService service, IObservable<LocationPermissionFlags[]> obsPermissions, IScheduler ctx)
        {
            _service = service;

            _presenterServiceChannels = new ServiceChannelsPresenter(service, obsPermissions, ctx);
        }

        public IObservable<PanelsResult.Result> Start(IVideoPanelConfigManager ipanelConfMngr,
                                                      IWindowContentPresenter sChanPresent, MenuItemModel[] items,
                                                      ILicenseManager licManager)
        {
            // The engine is fetched once per Start, shared by the handlers below and released in
            // FinallySafe.
            var engine = _service.GetEngine();

            return PanelsResult.Result.Merge(new IObservable<PanelsResult.Result>[]
            {
                    _presenterServiceChannels
                        .Start(ipanelConfMngr, sChanPresent, items, licManager)
                        .Select(it => it.Match(
                            i =>
                            {
                                // The channel is deleted using the underlying Id value together
                                // with the record's Value.
                                engine.DeleteVideoChannel(i.Id.Value, i.Value);
                                return PanelsResult.Result.SkipReturn();
                            },
                            PanelsResult.Result.ReturnWithCreateUiPanel,
                            PanelsResult.Result.ReturnWithRemoveUiPanel,
                            id =>
                            {
                                // Channel settings are requested with the content presenter's
                                // Owner and the requested settings type.
                                engine.GetVideoChannel(id.Id)
                                      .RequestChannelSettings(sChanPresent.Owner, id.SettingsType);
                                return PanelsResult.Result.SkipReturn();
                            },
                            PanelsResult.Result.ReturnWithHighlight,
                            PanelsResult.Result.ReturnWithShowDialog
                        ))
                        .FinallySafe(() =>
                            {
                                // Dropping the engine reference here means the handlers above must
                                // not run after the stream has finished.
                                engine = null;
                                Loggers.LoggerEx.Log(this, "Service presenter subscriptions was finished");
                            }, e => LoggerEx.Log(e)
                        )
            });
        }
    }
}

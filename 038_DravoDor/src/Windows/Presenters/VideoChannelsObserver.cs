/*
 * Wraps a single video channels presenter, created once with the engine and scheduler. Start
 * passes it the content presenter, the panel config manager, the menu items and the streams for
 * creating, removing and highlighting UI panels. Each result the presenter emits becomes a
 * PanelsResult show-dialog request, and a log entry is written when the stream ends or is
 * unsubscribed.
 */
using System;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.Results;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels;
using Ixnotro.Common.Types;
using VideoChannelsPresenter = DravoDor.PanelVideoChannels.VideoChannelsPresenter;
using Loggers;
using UtilsCommon;

namespace DravoDor.Windows.Presenters
{
    class VideoChannelsObserver
    {
        private readonly VideoChannelsPresenter _presenterVideoChannels;

        public VideoChannelsObserver(ILorvetiaEngine engine, IScheduler ctx)
        {
            // The presenter is built once here, so every Start call reuses it.
            _presenterVideoChannels = new VideoChannelsPresenter(engine, ctx);
        }

        public IObservable<PanelsResult.Result> Start(
            IContentPresenter vChanPresent,
            IVideoPanelConfigManager iVideoPanelConfManager,
            MenuItemModel[] items,
            IObservable<Id<ICoreChannelConfigModel>> observeCreateUiPanel,
            IObservable<Id<ICoreChannelConfigModel>> observeRemoveUiPanel,
            IObservable<ChanIdValueRecord<bool>> highlighted)
        {
            return _presenterVideoChannels
                .Start(vChanPresent, iVideoPanelConfManager, items, observeCreateUiPanel, observeRemoveUiPanel, highlighted)
                .Select(it => it.Match(PanelsResult.Result.ReturnWithShowDialog))
                .FinallySafe(() => Loggers.LoggerEx.Log(this, "Video channels presenter subscriptions was finished"),
                    e => LoggerEx.Log(e));
        }
    }
}

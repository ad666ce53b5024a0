/*
 * Builds the video channels panel, shows it, and once the engine reports initialization connects
 * the panel's view model to layout data, turning its user actions into results for the caller.
 * Layout config changes and channel collection changes are combined, applied to the shared
 * LayoutFactory, and then replayed to the view model, so the factory already matches each record
 * the view model sees. Panel swaps and channel removals are handled here and reported as skips;
 * only the video archive request is returned as a result. Each engine initialization replaces the
 * previous wiring through Switch, which disposes the earlier subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels;
using DravoDor.PanelVideoChannels.Models;
using DravoDor.PanelVideoChannels.ViewModels;
using DravoDor.PanelVideoChannels.Views;
using DravoDor.Results;
using DravoDor.Utils;
using LayoutPanelViewModel = DravoDor.PanelVideoChannels.ViewModels.LayoutPanelViewModel;
using UtilsCommon;
using UtilsDisposables;
using Unit = System.Reactive.Unit;
using Result = DravoDor.Results.VideoChannelsPresenter.Result;
using LayoutRecord = DravoDor.PanelVideoChannels.Models.VideoChannelsPresenter.LayoutRecord;
using System.Reactive.Linq;
using System.Reactive.Concurrency;

namespace DravoDor.PanelVideoChannels
{
    public class VideoChannelsPresenter
    {
        private readonly ILorvetiaEngine _engine;
        private readonly IScheduler _ctx;  
        private void Match(IVideoChannel showVideoArchive)
        {
        }

        public VideoChannelsPresenter(ILorvetiaEngine engine, IScheduler ctx)
        {
            _engine = engine;
            _ctx = ctx;
        }

        /// <summary>
        /// The view is shown at once, before the engine has initialized; layout data reaches it
        /// later through the replay subject. SynchronizationContext.Current is read when Start
        /// runs, so the later steps are marshalled onto whatever context the caller had at that
        /// moment.
        /// </summary>
        public IObservable<Result> Start(
            IContentPresenter iPresenter,
            IVideoPanelConfigManager iVideoPanelConfManager,
            MenuItemModel[] items,
            IObservable<Id<ICoreChannelConfigModel>> obsCreateUiPanel,
            IObservable<Id<ICoreChannelConfigModel>> obsRemoveUiPanel, 
            IObservable<ChanIdValueRecord<bool>> observeHighlighted)
        {
            // Disposed through the FinallySafe at the end, when the returned stream ends or its
            // subscription is disposed.
            var rc = new CompositeTrack();

            var v = new ChannelsPanelControl();
            // The view model receives the engine and highlight stream here, but its Start is only
            // called after the engine signals initialization.
            var viewModel = new LayoutPanelViewModel(_engine, observeHighlighted);
            v.DataContext = viewModel;

            iPresenter.ShowView(v);


            // Each initialization signal builds a fresh inner stream, and Switch drops the
            // previous one, so only the latest wiring is live.
            var res = _engine.ObserveInitialized
                .ObserveOnSafe(SynchronizationContext.Current)
                .Select(
                    _ =>
                    {
                        // Holds the config and collection subscription for this initialization;
                        // the inner FinallySafe disposes it, so old layout updates stop when a
                        // newer initialization switches in or the caller unsubscribes.
                        var rcRelayed = new CompositeTrack();

                        // A buffer of one keeps the latest layout record, so the view model still
                        // receives it if it subscribes after CombineLatest has already fired.
                        var obsData = new ReplaySubject<LayoutRecord>(1);

                        // No record is produced until both the config (only entries whose Current
                        // differs from Previous) and the channel collection have emitted at least
                        // once; after that, either side re-emits a record paired with the other's
                        // latest value. This subscription starts inside Select, not when the
                        // returned stream is subscribed.
                        Observable.CombineLatest(
                                iVideoPanelConfManager.ObserveConfig
                                    .Where(i => i.Current != i.Previous)
                                    .Select(i => i.Current),
                                _engine.ObserveCollectionChanged,
                                (f, channels) =>
                                {
                                    return new LayoutRecord(channels, f);
                                }
                            )
                            .ObserveOnSafe(SynchronizationContext.Current)
                            .Subscribe(
                                i =>
                                {
                                    // The mode is set before UpdateLayout so the layout is built
                                    // for the new panel type, and both run before OnNext so the
                                    // view model never sees a record ahead of the factory.
                                    LayoutFactory
                                        .SetMode(i.Config.VideoPanelsType);

                                    LayoutFactory.Instance
                                                 .UpdateLayout(i.Config);

                                    obsData.OnNext(i);
                                },
                                e => { Loggers.LoggerEx.Log(e); },
                                rcRelayed
                            );

                        // The view model's actions arrive as a three-way union, matched in order:
                        // swap, show archive, remove channel.
                        return viewModel.Start(
                                            iPresenter.Owner,
                                            items,
                                            obsCreateUiPanel,
                                            obsRemoveUiPanel,
                                            obsData
                                        )
                                        .Select(
                                            it =>
                                                it.Match(
                                                    model =>
                                                    {
                                                        // Example: swapping channels A and B passes
                                                        // SwapModel(A, B) to the shared factory, and nothing
                                                        // reaches the caller.
                                                        LayoutFactory
                                                            .Instance
                                                            .SwapPanels(
                                                                new
                                                                    SwapModel(
                                                                    model.Chan1,
                                                                    model.Chan2
                                                                )
                                                            );

                                                        return
                                                            Result
                                                                .SkipReturn();
                                                    },
                                                    i =>
                                                    {
                                                        // Opening a module dialog is the only action passed back
                                                        // to the caller, carrying the channel id and the
                                                        // chosen module's Guid.
                                                        return Result
                                                           .ReturnWithShowVideoArchive(
                                                                i
                                                            ) ;
                                                    },
                                                    id => 
                                                    {
                                                        // Removal is written to the config manager; if the
                                                        // resulting config's Current differs from Previous,
                                                        // it flows back through CombineLatest and the panel
                                                        // is laid out again.
                                                        iVideoPanelConfManager
                                                           .RemoveChannel(
                                                                id
                                                            );

                                                        return
                                                            Result
                                                                .SkipReturn();
                                                    }
                                                ),
                                            e =>
                                                Loggers.LoggerEx.Log(e)
                                        )
                                        .FinallySafe(
                                            rcRelayed.Dispose,
                                            e => { Loggers.LoggerEx.Log(e); }
                                        );
                    }, e =>
                    {
                        Loggers.LoggerEx.Log(e);
                    }
                )
                .Switch();

            // Result.Merge folds the switched stream into the caller's result type before the
            // outer cleanup is attached.
            var d = Result.Merge(res);

            return
                d
                   .FinallySafe(
                        rc.Dispose,
                        e => { Loggers.LoggerEx.Log(e); }
                    );
        }
    }
}

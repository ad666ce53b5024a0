/*
 * Keeps an observable list of per-channel view models in step with the engine's channel set and
 * funnels their user requests into one result stream. Start diffs each channel-set update against
 * ServiceChannels by core channel id, creating a view model and its subscription for new channels
 * and removing both for vanished ones. Per-channel results are relayed through a shared subject,
 * and credential results are applied to the engine here instead of being forwarded. When the
 * returned stream finishes, the shared track holding every per-channel subscription is disposed.
 */
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelServiceChannels.Models;
using DravoDor.Results;
using ValvoNia.Interfaces;
using Loggers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using Result = DravoDor.Results.ServiceChannelsPanelViewModel.Result;

namespace DravoDor.PanelServiceChannels.ViewModels
{
    public class ServiceChannelsPanelViewModel : DependencyObject
    {
        readonly ILorvetiaEngine _engine;
        readonly ILicenseManager _licManager;
        readonly IScheduler _ctx;

        void Match(Id<ICoreChannelConfigModel> delete, Id<ICoreChannelConfigModel> addToView, Id<ICoreChannelConfigModel> removeFromView, SettingsModel showSettings,
            ChanIdValueRecord<bool> highlighted, IVideoChannel showStatistics) { }

        public ObservableCollection<ServiceChannelViewModel> ServiceChannels { get; }

        public ServiceChannelsPanelViewModel(ILorvetiaEngine engine, ILicenseManager licManager, IScheduler ctx)
        {
            _engine = engine;
            _licManager = licManager;
            _ctx = ctx;
            ServiceChannels = new ObservableCollection<ServiceChannelViewModel>();
        }

        public IObservable<Result> Start(IVideoPanelConfigManager ipanelConfMngr, IObservable<IVideoChannel[]> engineObserveCoreChannelsChanged,
            IObservable<LocationPermissionFlags[]> obsPermissions, MenuItemModel[] items)
        {
            CompositeTrack track = new CompositeTrack();

            // Per-channel subscriptions keyed by core channel id; the dictionary is owned by
            // track, so it is released together with the stream.
            DisposableDictionary<Id<ICoreChannelConfigModel>, IDisposable> channelDisposables = track.AddNew(new DisposableDictionary<Id<ICoreChannelConfigModel>, IDisposable>());
            Subject<Result> subjReturn = new Subject<Result>();

            IVideoPanelConfigManager videoConf = ipanelConfMngr;

            var obsGatherReturns1 = engineObserveCoreChannelsChanged.ObserveOnSafe(_ctx).DoSafe(
            channels =>
            {
                // Matches view models by CoreChannelId against engine channels by Id: ToAdd holds
                // channels with no view model yet, ToRemove holds view models whose channel is
                // gone.
                UpdateRecord<ServiceChannelViewModel, IVideoChannel> update = ServiceChannels.UpdateJoin(channels, item => item.CoreChannelId, item => item.Id);

                update.ToAdd.ForEach(model =>
                {
                    // Read before AddChannel, which appends the new view model, so the first
                    // channel added to an empty panel sees 0.
                    int channelsCount = ServiceChannels.Count;
                    channelDisposables.Add(model.Id, AddChannel(channelsCount, model, videoConf, items, subjReturn, obsPermissions));
                }, e => e.Log());

                update.ToRemove.ForEach(it =>
                {
                    // The view model and its subscription entry are both dropped by the same core
                    // channel id.
                    RemoveServiceChannel(it.CoreChannelId);
                    channelDisposables.Remove(it.CoreChannelId);
                }, e => e.Log());
            }, 
            e => e.Log());

            // The engine-driven branch emits only skip results, but subscribing to it is what
            // drives channel tracking; real results arrive through subjReturn.
            var q = 
            Result
                .Merge(
                    obsGatherReturns1
                        .Select(c => Result.SkipReturn()),
                    subjReturn)
                .FinallySafe(track.Dispose, e => e.Log());
            return q;
        }

        private IDisposable AddChannel(int channelsCount, IVideoChannel mod,
            IVideoPanelConfigManager videoConf, MenuItemModel[] items, Subject<Result> subjReturn,
            IObservable<LocationPermissionFlags[]> obsPermissions)
        {
            CompositeTrack disposables = new CompositeTrack();

            var model = mod;

            // Uses the context current at call time, which is the one this update was observed on
            // via _ctx.
            var obsModelState = model.ObserveRecordingState.ObserveOnSafe(SynchronizationContext.Current);

            // Only the first channel in an empty list that is not yet configured is previewable,
            // e.g. count 0 and Configured false gives true.
            bool isPreviewable = channelsCount == 0 && !mod.Configured;

            disposables.AddNew(CreateServiceChannel(model).Start(isPreviewable, items,
                obsPermissions,
                videoConf.ObserveConfig.Select(i => i.Current).ObserveOnSafe(SynchronizationContext.Current),
                _licManager.ObserveLicenseState, model.ObserveName.ObserveOnSafe(SynchronizationContext.Current), obsModelState)
                .Select(r => r.Match(
                    delete => Result.ReturnWithDelete(delete),
                    addToViewModel => Result.ReturnWithAddToView(addToViewModel),
                    removeFromView => Result.ReturnWithRemoveFromView(removeFromView),
                    showSettings => Result.ReturnWithShowSettings(showSettings),
                    highlighted => Result.ReturnWithHighlighted(highlighted),
                    cred => {
                        // Credentials go straight to the engine, and a skip result is emitted so
                        // the caller receives nothing actionable.
                        _engine.SetChannelCredentials(model.Id, cred);
                        return Result.SkipReturn();
                    },
                    statRequest => Result.ReturnWithShowStatistics(statRequest)), e => e.Log()).Subscribe(sub => subjReturn.OnNext(sub), e => e.Log()));

            return disposables;
        }

        private ServiceChannelViewModel CreateServiceChannel(IVideoChannel videoChan)
        {
            var item = new ServiceChannelViewModel(videoChan, _ctx);
            // Appending here is why the count in Start must be taken before this call.
            ServiceChannels.Add(item);
            return item;
        }

        private void RemoveServiceChannel(Id<ICoreChannelConfigModel> id)
        {
            // With no match nothing happens; if ids repeat, only the first matching view model is
            // removed.
            var channel = ServiceChannels.FirstOrDefault(it => it.CoreChannelId == id);
            if (channel != null)
            {
                ServiceChannels.Remove(channel);
            }
        }
    }
}

/*
 * Hosts the archive view for one channel inside a HeaderedContentControl. Start wires everything
 * together: the channel name goes to the header, and global and per-channel storage configs are
 * combined into recording and snapshot paths. These paths, the name and the storage provider go to
 * a VideoArchiveViewModel. The view model's results are either stop signals, which pass to the
 * caller, or lists of files to delete, which are confirmed through a modal dialog and then removed
 * from disk. Resources for each Start call live in their own CompositeTrack and are released when
 * the returned stream ends or when the presenter is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BrandContract;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces;
using Loggers;
using PerChannelDialog;
using UtilsCommon;
using UtilsDisposables;
using VideoArchive.ViewModels;
using VideoArchive.Views.Controls;

namespace VideoArchive
{
    public class VideoArchivePresenter : IModulePresenter
    {
        private HeaderedContentControl _view;
        /// <summary>
        /// Holds one CompositeTrack per Start call; Dispose releases all of them.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private IStorageProvider _storProvider;
        private readonly IServiceResources serviceResources;
        private readonly IVideoChannel _channel;

        public Id<ICoreChannelConfigModel> Id { get; }

        public FrameworkElement View => _view;

        public VideoArchivePresenter(IVideoChannel channel, IStorageProvider storProvider,
            IServiceResources serviceResources)
        {
            _channel = channel;
            Id = channel.Id;
            _storProvider = storProvider;
            this.serviceResources = serviceResources;

            _view = new HeaderedContentControl();

        }

        public IObservable<Unit?> Start(IContentPresenter iPresenter)
        {
            // Per-run container; the config managers below are added to it, and it is removed from
            // _disposables when the returned observable finishes.
            var disp = _disposables
                .AddNew(new CompositeTrack());
            
            // SynchronizationContext.Current is read when Start runs, so Start must be called on
            // the thread that owns _view for the header assignment to work.
            var nameObs = _channel.ObserveName
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoSafe(name =>
                {
                    _view.Header = name;
                }, e => e.Log());
            
            var cfg = disp.AddNew(StorageConfigManager.Get());
            var chCfg = disp.AddNew(ChannelStorageConfigManager.Get(Id.ToString(), serviceResources));
            // Unchanged emissions are dropped. CombineLatest emits only after both configs have
            // produced a value. A channel-specific path wins over the global one: if
            // SnapshotsArchivePath is null, the path comes from GetSnapshotPath with the global
            // config and this channel's id.
            var cfgObs = cfg.ObserveConfig.Where(it => it.Previous != it.Current)
                .CombineLatest(chCfg.ObserveConfig.Where(it => it.Previous != it.Current),
                    (stor, chan) => new
                    {
                        snap = chan.Current.SnapshotsArchivePath ?? StorageConfigManager.GetSnapshotPath(stor.Current, Id.ToString()),
                        rec = chan.Current.VideoArchivePath ?? StorageConfigManager.GetRecordingsPath(stor.Current, Id.ToString()),
                    })
                .ObserveOnSafe(SynchronizationContext.Current);
            
            var viewModel = new VideoArchiveViewModel(Id);
            var arch = new VideoArchiveControl
            {
                DataContext = viewModel
            };
            _view.Content = arch;
            
            // Match maps the first case to a non-null Unit, which reaches the caller as a stop
            // signal. The second case carries file paths, shows the confirmation and yields null,
            // which is filtered out later.
            var stopRes = viewModel.Start(nameObs,
                    cfgObs.Select(i => i.rec),
                    cfgObs.Select(i => i.snap), _storProvider)
                .Select(it => it.Match(
                    _ => new Unit?(Unit.Default),
                    pathes =>
                    {
                        // Only 15 names are listed. With 20 paths the caption reads "20 item(s)",
                        // the content shows 15 names, and a final line "..." is added below.
                        const int maxItemsCount = 15;
                        var dialog = new AreYouSureDialog
                        {
                            Caption = (Application.Current.TryFindResource("DeleteRecordings") as string) + $" {pathes.Length} item(s) ",
                            Content = string.Join(Environment.NewLine, pathes
                                .Select(i => new FileInfo(i).Name.Take(0, 100))
                                .Take(maxItemsCount))
                        };

                        if (pathes.Length > maxItemsCount)
                        {
                            dialog.Content = dialog.Content.ToString() +  Environment.NewLine + "...";
                        }

                        // Only on confirmation is the selection cleared and the files deleted;
                        // cancelling leaves everything unchanged.
                        if (iPresenter.ShowModal<bool>(dialog))
                        {
                            viewModel.ResetSelection();
                            Delete(pathes);
                        }
                        
                        // default for Unit? is null, so a handled deletion never reaches the
                        // caller.
                        return default;
                    }), e => e.Log());

            // Name updates are mapped to null so the header subscription lives as long as the
            // returned stream without emitting anything; only stop signals pass the HasValue
            // filter.
            return Observable.Merge(nameObs.Select(_ => default(Unit?)), stopRes)
                .FinallySafe(() => _disposables.Remove(disp), e => e.Log())
                .Where(it => it.HasValue);
        }


        /// <summary>
        /// Works in parallel over the files that still exist. Each file gets up to 10 delete
        /// attempts 100 ms apart, and its timer stops at the first success.
        /// </summary>
        private void Delete(string[] pathes)
        {
            pathes.Select(i => new FileInfo(i))
                .Where(i => i.Exists)
                .AsParallel()
                .ForEach(i =>
                {
                    Observable.Interval(TimeSpan.FromMilliseconds(100))
                        .Select(_ =>
                        {
                            try
                            {
                                File.Delete(i.FullName);
                                return true;
                            }
                            catch (Exception e)
                            {
                                return false;
                            }
                        })
                        .Take(10)
                        .Where(it => it)
                        .Take(1)
                        .Subscribe();
                }, e => e.Log());
        }


        /// <summary>
        /// Disposes the tracks of every run still active, logging any failures.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose(e => e.Log());
        }

    }
}

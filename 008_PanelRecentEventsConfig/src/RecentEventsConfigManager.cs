/*
 * Links the stored settings to the model that callers see. UiConfigEx converts between
 * RecentEventsConfig and RecentEventsConfigModel, copying the array each way. The manager wraps a
 * ConfigManager for the recent-events folder. The constructor first builds that inner manager,
 * then writes back whatever loads or a default, and only then exposes the stream of change pairs.
 * Each write goes through the one static scheduler, with a handler that logs exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Ixnotro.Common.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace PanelRecentEvents.Config
{
    static class UiConfigEx
    {
        internal static RecentEventsConfigModel Convert(this RecentEventsConfig dev)
        {
            var conf = RecentEventsConfig.GetValid(dev);

            // A missing Conf1 becomes a null model rather than an empty one.
            return conf == null
                ? null
                : new RecentEventsConfigModel(conf.EventTypes.ToArray());
        }

        internal static RecentEventsConfig Convert(this RecentEventsConfigModel dev)
        {
            // ToArray gives the saved config its own array, so later changes to the model's array
            // don't reach it.
            return RecentEventsConfig.Create(dev.EventTypes.ToArray());
        }
    }

    public partial class RecentEventsConfigManager : ConfigManagerBase<RecentEventsConfigManager>
    {
        private readonly ConfigManager<RecentEventsConfig> _confManager;

        public IObservable<ConfigsPair<RecentEventsConfigModel>> ObserveConfig { get; }

        /// <summary>
        /// Static, so every instance and every write goes through the same event-loop thread, one
        /// write at a time.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();

        public static RecentEventsConfigManager Get() =>
            Get(() => new RecentEventsConfigManager());

        private readonly CompositeTrack _disposables = new CompositeTrack();


        private RecentEventsConfigManager()
        {
            // Adding it to _disposables means Dispose releases it together with the other tracked
            // items.
            _confManager = _disposables.AddNew(new ConfigManager<RecentEventsConfig>(
                RecentEventsEnvironmentConfig.RecentEventsConfigDir,
                EnvironmentConfig.ConfigName,
                DefaultConfig, _ctx, GetType().Name));

            // Runs after _confManager is assigned, because the queued work loads and saves through
            // it.
            CreateDefault();

            ObserveConfig =
            _confManager.ObserveConfig
                .Select(it => new ConfigsPair<RecentEventsConfigModel>(it.Previous?.Convert(), it.Current.Convert()),
                    e => e.Log())
                .ReplayShare();
        }

        private void CreateDefault()
        {
            _ctx.Invoke(() =>
            {
                var conf = Load();

                // A file that loads into a model is saved again in converted form. Otherwise the
                // default is written.
                _confManager.Save(conf?.Convert() ?? DefaultConfig());
            },
            // ReSharper disable once ImplicitlyCapturedClosure
            e => e.Log());
        }

        #region Snapshot

        public string RecentEventsSnapshotPath()
        {
            // CreateDirectory does nothing when the folder already exists, so callers always get a
            // path that exists.
            Directory.CreateDirectory(RecentEventsEnvironmentConfig.RecentEventsSnapshotsDir);
            return RecentEventsEnvironmentConfig.RecentEventsSnapshotsDir;
        }

        #endregion

        #region Recent Events Config

        public void SetRecentEventsTypes(Ixnotro.Common.Models.EventTypeModels[] enabled)
        {
            _ctx.Invoke(() =>
            {
                var model = new RecentEventsConfigModel(enabled);

                _confManager.Save(model.Convert());
            },
            // ReSharper disable once ImplicitlyCapturedClosure
            e => e.Log());
        }

        private RecentEventsConfigModel Load()
        {
            return _confManager.Load(0).Convert();
        }
        #endregion

        public void Save(RecentEventsConfigModel model)
        {
            _ctx.Invoke(() =>
            {
                _confManager.Save(model.Convert());
            },
            // ReSharper disable once ImplicitlyCapturedClosure
            e => e.Log());
        }


        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Tracked resources are released only on an explicit dispose, not from a finalizer.
            if (!disposing) return;

            Release(_disposables);
        }

        #endregion

    }
}

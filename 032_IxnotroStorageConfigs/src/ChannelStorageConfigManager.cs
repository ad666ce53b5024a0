/*
 * Keeps one channel's storage settings (archive sizes, event types to store, archive paths and
 * whether media are removed on delete) in StorageConfig.xml under that channel's directory, and
 * offers them as ChannelStorageConfigModel values. A ConfigManager owns the file. This class maps
 * its raw change pairs to model pairs for subscribers and turns each setter into a load, a copy
 * with one field changed and a save, passed to _ctx.Invoke with a logging error handler. Default
 * settings come from a service found through IServiceResources. A static helper reads the removal
 * flag straight from the file, without an instance.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrandContract;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using UtilsDisposables;
using UtilsCommon;
using Loggers;

// ReSharper disable ArrangeStaticMemberQualifier

namespace Ixnotro.Storage.Configs
{
    public class ChannelStorageConfigManager : ConfigManagerBase<ChannelStorageConfigManager>, IChannelStorageConfigManager
    {
        private readonly ConfigManager<ChannelStorageConfig> _confManager;
        private readonly string _channelId;
        private readonly IServiceResources _serviceResources;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// Static, so one EventLoopScheduler, which runs its work on a single thread, serves every
        /// channel's instance. It is given to each ConfigManager and used by every edit.
        /// </summary>
        private static readonly IScheduler _ctx;
        public IObservable<ConfigsPair<ChannelStorageConfigModel>> ObserveConfig { get; }
        static ChannelStorageConfigManager()
        {
            _ctx = new EventLoopScheduler();
        }

        /// <summary>
        /// Passes a factory to the base class's Get, because the constructor is private. The
        /// service resources are captured for DefaultConfig.
        /// </summary>
        public static ChannelStorageConfigManager Get(string channelId, IServiceResources serviceResources)
        {
            return Get(() => new ChannelStorageConfigManager(channelId, serviceResources));
        }
        
        /// <summary>
        /// The same directory the constructor builds for the ConfigManager: StorageConfigDir joined
        /// with the channel id.
        /// </summary>
        public static string Directory(string channelId)
        {
            return Path.Combine(StorageEnvironmentConfig.StorageConfigDir, channelId);
        }

        /// <summary>
        /// The stored RemoveMediaOnDelete, read from the file now: SetMediaRemoval saves before it
        /// answers, while a manager watching the file sees the change only a little later.
        /// </summary>
        public static bool RemovesMediaOnDelete(string channelId)
        {
            // A null from LoadInitial, or from Convert when both slots are empty, ends in false.
            // The file name here must match the one the constructor gives the ConfigManager.
            return ConfigManager<ChannelStorageConfig>.LoadInitial(Path.Combine(Directory(channelId), "StorageConfig.xml"))?.Convert()?.RemoveMediaOnDelete ?? false;
        }

        private ChannelStorageConfigManager(string channelId, IServiceResources serviceResources)
        {
            // Set before the ConfigManager is built, because DefaultConfig reads it and is handed
            // to that constructor.
            _serviceResources = serviceResources;
            _channelId = channelId;

            _confManager = _disposables.AddNew(new ConfigManager<ChannelStorageConfig>(Path.Combine(StorageEnvironmentConfig.StorageConfigDir, _channelId),
                                                                                       "StorageConfig.xml",
                                                                                       DefaultConfig, _ctx, $"{GetType().Name}_{channelId}"));

            // Previous goes through ?. so a raw pair without a previous config gives a null
            // Previous. Conversion errors are logged by the Select overload's handler, and the
            // stream is shared through ReplayShare.
            ObserveConfig = _confManager.ObserveConfig.Select(it =>
                                                              {
                                                                  return new ConfigsPair<ChannelStorageConfigModel>(it.Previous?.Convert(), it.Current.Convert());
                                                              }, e =>
                                                                 {
                                                                     e.Log();
                                                                 })
                                        .ReplayShare();
        }
        
        private ChannelStorageConfig DefaultConfig()
        {
            // The default event types come from the core channel config processor's default
            // snapshots. The sizes are 1500 for video and 500 for snapshots, there are no paths,
            // and media are kept on delete.
            var defaultEvents = _serviceResources.GetSpecificInstance<ICoreChannelCofigModelProcessor>().GetDefaultSnapshots();
            return ChannelStorageConfig.Create(1500, 500, defaultEvents, null, null, false);
        }

        /// <summary>
        /// Replaces the whole stored config with the given model in one save on the shared
        /// scheduler.
        /// </summary>
        public void Save(ChannelStorageConfigModel model)
        {
            _ctx.Invoke(() =>
                        {
                            _confManager.Save(model.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// A stored file with neither slot filled gives the default settings, so the setters
        /// below always have a config to change.
        /// </summary>
        private ChannelStorageConfigModel Load()
        {
            return _confManager.Load().Convert() ?? DefaultConfig().Convert();
        }
        
        /// <summary>
        /// The returned subject emits true after the attempt finishes whether or not it succeeded;
        /// errors are logged instead. It replays that value, so a caller that subscribes after the
        /// attempt finished still gets it.
        /// </summary>
        public IObservable<bool> SetMediaRemoval(bool remove)
        {
            // A buffer of one is enough, since only one value is ever pushed.
            var subj = new ReplaySubject<bool>(1);
            _ctx.Invoke(() =>
                        {
                            try
                            {
                                var conf = Load();
                                ChannelStorageConfigModel confModel = null;
                                if (conf == null)
                                {
                                    DefaultConfig();
                                }
                                else
                                    confModel = new ChannelStorageConfigModel(conf.VideoArchiveSize,
                                                                              conf.SnapshotArchiveSize,
                                                                              conf.EventsTypesToStore,
                                                                              conf.VideoArchivePath,
                                                                              conf.SnapshotsArchivePath,
                                                                              remove);
                                // The save runs before OnNext, so when a subscriber sees true the
                                // file already holds the new flag and RemovesMediaOnDelete reads
                                // it.
                                _confManager.Save(confModel.Convert());
                            }
                            catch (Exception e)
                            {
                                e.Log();
                            }
                            subj.OnNext(true);
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
            return subj;
        }

        /// <summary>
        /// Replaces only the video archive size and copies every other field from the loaded
        /// config. The load and the save run in the same scheduled step.
        /// </summary>
        public void SetVideoArchiveSize(int size)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            var confModel = new ChannelStorageConfigModel(size,
                                                                          conf.SnapshotArchiveSize,
                                                                          conf.EventsTypesToStore,
                                                                          conf.VideoArchivePath,
                                                                          conf.SnapshotsArchivePath,
                                                                          conf.RemoveMediaOnDelete);
                            _confManager.Save(confModel.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Replaces only the snapshot archive size. Every other field is copied from the config
        /// loaded in the same scheduled step.
        /// </summary>
        public void SetSnapshotArchiveSize(int size)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            var confModel = new ChannelStorageConfigModel(conf.VideoArchiveSize,
                                                                          size,
                                                                          conf.EventsTypesToStore,
                                                                          conf.VideoArchivePath,
                                                                          conf.SnapshotsArchivePath,
                                                                          conf.RemoveMediaOnDelete);
                            _confManager.Save(confModel.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Stores the given array as it is, with nothing added and no duplicates removed. This
        /// differs from the Conf0 migration, which puts Statistics first.
        /// </summary>
        public void SetStoredEventsType(EventTypeModels[] events)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            var confModel = new ChannelStorageConfigModel(conf.VideoArchiveSize,
                                                                          conf.SnapshotArchiveSize,
                                                                          events,
                                                                          conf.VideoArchivePath,
                                                                          conf.SnapshotsArchivePath,
                                                                          conf.RemoveMediaOnDelete);
                            _confManager.Save(confModel.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Does work only on an explicit dispose. Releasing _disposables also releases the
        /// ConfigManager it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;

            Release(_disposables);
        }
    }
}

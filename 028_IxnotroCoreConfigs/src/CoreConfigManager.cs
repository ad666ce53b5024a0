/*
 * Keeps the core's main configuration file and the list of channel folders observable and
 * editable. A ConfigManager<CoreConfig> owned by the instance reads and writes the file in the
 * core config directory, and its changes are converted into CoreConfigModel pairs from which the
 * password and permission streams are derived. A FileSystemWatcher on the same directory, together
 * with Refresh calls, triggers rescans that publish the current channel folder names through a
 * one-item replay subject. Setters run on one static event-loop scheduler shared by every
 * instance, each loading the current config (or defaults), replacing one field and saving. Dispose
 * releases the manager, watcher and rescan subscription together.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core.Configs {
    /// <summary>
    /// Instances come from Get, because the constructor is private.
    /// </summary>
    public class CoreConfigManager : ConfigManagerBase<CoreConfigManager>, ICoreConfigManager {
        /// <summary>
        /// Holds the config manager, the watcher and the rescan subscription so Dispose can release
        /// them in one call.
        /// </summary>
        private readonly CompositeTrack _disposables;

        private readonly ConfigManager<CoreConfig> _confManager;

        /// <summary>
        /// Feeds Refresh requests into the same merged rescan pipeline as the watcher's create and
        /// delete events.
        /// </summary>
        private ISubject<string> _subjectRefresh;

        public IObservable<uint> ObserveUiPassword { get; }
        public IObservable<uint> ObserveLocationPermissions { get; }
        public IObservable<ConfigsPair<CoreConfigModel>> ObserveConfig { get; }
        /// <summary>
        /// Buffer size 1 replays only the latest channel list, so a late subscriber receives the
        /// current list at once.
        /// </summary>
        private readonly ReplaySubject<string[]> _subjChannels;
        public IObservable<string[]> ObserveChannels => _subjChannels;

        public string ConfigDir => CoreEnvironmentConfig.CoreConfigDir;

        private string ConfigPath => Path.Combine(CoreEnvironmentConfig.CoreConfigDir, EnvironmentConfig.ConfigName);

        /// <summary>
        /// A single static EventLoopScheduler shared by every instance; setters, created-event
        /// handling and rescans all queue on its one thread, and it is also handed to the config
        /// manager.
        /// </summary>
        private static readonly IScheduler _ctx;

        static CoreConfigManager() {
            _ctx = new EventLoopScheduler();
        }

        public static CoreConfigManager Get() {
            return Get(() => new CoreConfigManager());
        }

        private CoreConfigManager() {
            _disposables = new CompositeTrack();
            _subjChannels = new ReplaySubject<string[]>(1);
            _subjectRefresh = new Subject<string>();
            // The directory must exist before the FileSystemWatcher below is constructed, since
            // that constructor rejects a missing path.
            PreparePath();
            _confManager = new ConfigManager<CoreConfig>(CoreEnvironmentConfig.CoreConfigDir,
                                                         EnvironmentConfig.ConfigName,
                                                         DefaultConfig,
                                                         _ctx,
                                                         GetType().Name);
            _disposables.Add(_confManager);


            // Previous is null for the first value, so it is converted only when present, while
            // Current is always converted.
            ObserveConfig = _confManager.ObserveConfig
                                        .Select(it => new ConfigsPair<CoreConfigModel>(it.Previous?.Convert(),
                                                                                       it.Current.Convert()),
                                                e => Logger.Log(e))
                                        .ReplayShare();

            // The watcher reports only entries directly in the core config directory, so
            // EventArgs.Name is the bare folder or file name, which is why it can be tested as a
            // GUID.
            var watcher = _disposables.AddNew(new FileSystemWatcher(CoreEnvironmentConfig.CoreConfigDir));
            watcher.EnableRaisingEvents = true;
            var observeCreated = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Created += h,
                                                                                                        h => watcher.Created -= h);
            var observeDeleted = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Deleted += h,
                                                                                                        h => watcher.Deleted -= h);
#pragma warning disable 618
            // Throttle keeps only the last name of a burst arriving within 200 ms; names that do
            // not parse as a GUID, such as the main config file, are dropped.
            var s = observeCreated.Select(it => it.EventArgs.Name)
#pragma warning restore 618
                                  .Throttle(TimeSpan.FromMilliseconds(200))
                                  .ObserveOn(_ctx)
                                  .Where(it => Guid.TryParse(it, out _), e => e.Log());


#pragma warning disable 618
            // Deleted names go through the same 200 ms throttle and GUID filter but are not moved
            // onto the scheduler before filtering.
            var d = observeDeleted.Select(it => it.EventArgs.Name)
#pragma warning restore 618
                                  .Throttle(TimeSpan.FromMilliseconds(200))
                                  .Where(it => Guid.TryParse(it, out _));
            // A second 200 ms throttle collapses creates, deletes and refreshes into one rescan;
            // StartWith("") comes after ObserveOnSafe, so the first scan runs synchronously during
            // construction and ObserveChannels has a value immediately.
            Observable.Merge(s, d, _subjectRefresh)
                      .Throttle(TimeSpan.FromMilliseconds(200))
                      .ObserveOnSafe(_ctx)
                      .StartWith("")
                      .Subscribe(_ => _subjChannels.OnNext(GetActualChannels()), e => Logger.Log(e), _disposables);

            // The first config passes because Previous is null and a uint never equals null; after
            // that, a change only of Perm (for example Pass 5 to 5) emits nothing.
            ObserveUiPassword = ObserveConfig.Where(i => i.Current.Pass != i.Previous?.Pass)
                                             .Select(i => i.Current.Pass);
            // Emits on every config change, even when Perm is unchanged.
            ObserveLocationPermissions = ObserveConfig.Select(i => i.Current.Perm);
        }

        /// <summary>
        /// Rescans the channel folders, for example right after a channel config was written.
        /// </summary>
        public void Refresh() => _subjectRefresh.OnNext("");

        /// <summary>
        /// Runs on the caller's thread rather than on the shared scheduler, and writes defaults
        /// only when the file is absent.
        /// </summary>
        public void CreateIfEmpty() {
            if (_confManager.Exists())
                return;


            var config = DefaultConfig();
            _confManager.Save(config);
        }

        /// <summary>
        /// Returns null when the underlying Load yields null, letting callers fall back to
        /// defaults.
        /// </summary>
        private CoreConfigModel Load() {
            var config = _confManager.Load();
            return config?.Convert();
        }


        /// <summary>
        /// Each setter loads, rebuilds and saves on the shared scheduler's single thread, so two
        /// setters cannot interleave their read-modify-write; exceptions are only logged.
        /// </summary>
        public void SetLocationName(string locationName) {
            CommonEx.Invoke(_ctx, () => {
                                    var m = Load() ?? DefaultConfig().Convert();
                                    var c0 = new CoreConfigModel(locationName, m.InitialTime, m.Version, m.Pass, m
                                                                                                                .Perm,
                                                                 m.UseHardwareDecoding, m.UseMetricUnits);
                                    _confManager.Save(c0.Convert());
                                },
                            e => e.Log());
        }


        /// <summary>
        /// Same pattern as SetLocationName, replacing only UseMetricUnits.
        /// </summary>
        public void SetUseMetricUnits(bool metric) {
            CommonEx.Invoke(_ctx, () => {
                                    var m = Load() ?? DefaultConfig().Convert();
                                    var c0 = new CoreConfigModel(m.LocationName, m.InitialTime, m.Version, m.Pass,
                                                                 m.Perm,
                                                                 m.UseHardwareDecoding, metric);
                                    _confManager.Save(c0.Convert());
                                }, e => e.Log());
        }

        /// <summary>
        /// Same pattern, replacing only Perm; the saved change reaches ObserveLocationPermissions
        /// through ObserveConfig.
        /// </summary>
        public void SetLocationPermission(uint p) {
            CommonEx.Invoke(_ctx, () => {
                                    var m = Load() ?? DefaultConfig().Convert();
                                    var c0 = new CoreConfigModel(m.LocationName, m.InitialTime, m.Version, m.Pass, p,
                                                                 m.UseHardwareDecoding, m.UseMetricUnits);
                                    _confManager.Save(c0.Convert());
                                }, e => e.Log());
        }


        /// <summary>
        /// Same pattern, replacing only Pass; ObserveUiPassword emits only if the value actually
        /// differs.
        /// </summary>
        public void SetUiPassword(uint i) {
            CommonEx.Invoke(_ctx, () => {
                                    var m = Load() ?? DefaultConfig().Convert();
                                    var c0 = new CoreConfigModel(m.LocationName, m.InitialTime, m.Version, i, m.Perm,
                                                                 m.UseHardwareDecoding, m.UseMetricUnits);
                                    _confManager.Save(c0.Convert());
                                }, e => e.Log());
        }


        /// <summary>
        /// A missing folder returns immediately; deletion runs on a new thread, and the folder's
        /// removal is picked up by the watcher's Deleted stream, which triggers a rescan.
        /// </summary>
        public void DeleteChannel(Id<ICoreChannelConfigModel> id) {
            var targetDir = Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id.Value);
            if (!Directory.Exists(targetDir))
                return;

            CommonEx.Invoke(new NewThreadScheduler(),
                            () => {
                                new DirectoryInfo(targetDir).ForceDeleteAll(50, e => e.Log());
                            }, e => e.Log());
        }

        /// <summary>
        /// A channel is a top-level folder whose name parses as a GUID and which contains a
        /// non-empty file named EnvironmentConfig.ConfigName; a GUID folder holding a 0-byte config
        /// file, or a folder named "abc", is skipped.
        /// </summary>
        public static string[] GetActualChannels() {
            return Directory.EnumerateDirectories(CoreEnvironmentConfig.CoreConfigDir, "*",
                                                  SearchOption.TopDirectoryOnly)
                            .Select(it => new DirectoryInfo(it))
                            .Where(it => {
                                           var r = Guid.TryParse(it.Name, out _);
                                           var c = new FileInfo(Path.Combine(it.FullName, EnvironmentConfig.ConfigName));
                                           return r && c.Exists && c.Length > 0;
                                       }, e => e.Log())
                            .Select(i => i.Name)
                            .ToArray();
        }

        /// <summary>
        /// Builds defaults with an empty location name, the current UTC time, a null version, both
        /// flags false, and two values encrypted from the seed followed by 0 and by 4273995776.
        /// </summary>
        private CoreConfig DefaultConfig() {
            var sEnc0 = $"{CoreConfig.SEED}{0}";
            var v0 = AesCryptEx.EncryptAes(sEnc0);
            var sEnc1 = $"{CoreConfig.SEED}{4273995776u}";
            var v1 = AesCryptEx.EncryptAes(sEnc1);
            var config = CoreConfig.Create("", DateTime.UtcNow, null, v0, v1, false, false);
            return config;
        }


        /// <summary>
        /// A failure is only logged, so construction continues to the watcher setup.
        /// </summary>
        private void PreparePath() {
            try {
                Directory.CreateDirectory(CoreEnvironmentConfig.CoreConfigDir);
            } catch (Exception e) {
                e.Log();
            }
        }

        /// <summary>
        /// Managed resources are released only on an explicit Dispose, not from a finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!disposing)
                return;

            Release(_disposables);
        }
    }


    public static class CoreEnvironmentConfig {
        private static string CoreConfigDirName => "CoreConfig";
        private static string VaConfigDirName => "VaConfig";
        private static string LicenseDirName => CoreConfigDirName;

        public static string CoreConfigDir => Path.Combine(EnvironmentConfig.ServiceBaseConfigDir, CoreConfigDirName);
        /// <summary>
        /// The core config folder of older versions, kept per user under the legacy base.
        /// </summary>
        public static string LegacyCoreConfigDir => Path.Combine(EnvironmentConfig.LegacyBaseConfigDir, CoreConfigDirName);
        /// <summary>
        /// The VA folder is nested inside the core config folder, not beside it.
        /// </summary>
        public static string VaConfigDir => Path.Combine(EnvironmentConfig.ServiceBaseConfigDir, CoreConfigDirName,
                                                         VaConfigDirName);
    }

    /// <summary>
    /// Uses the same "CoreConfig" folder name and base as CoreEnvironmentConfig.CoreConfigDir, so
    /// Recording.xml sits beside the main config and channel folders.
    /// </summary>
    public static class CoreEnvironmentRecordingConfig {
        private static string CoreConfigDirName => "CoreConfig";

        public static string ConfigName => "Recording.xml";
        public static string CoreConfigDir => Path.Combine(EnvironmentConfig.ServiceBaseConfigDir, CoreConfigDirName);
    }
}

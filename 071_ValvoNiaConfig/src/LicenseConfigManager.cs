/*
 * Manages the license settings file: the constructor creates the license directories, then wraps a
 * ConfigManager given the config directory, the file name, a default factory and a shared
 * scheduler. Each change from that manager is converted into a pair of previous and current models
 * and exposed through a shared replaying stream. Saves are converted back to LicenseConfig and
 * queued on the same EventLoopScheduler handed to the inner manager. Disposing releases the inner
 * manager through the tracked disposables.
 */
using System;
using System.IO;
using Ixnotro.Common.Configs;
using Loggers;
using System.Reactive.Concurrency;
using UtilsCommon;
using UtilsDisposables;

namespace ValvoNia.Config
{
    public class LicenseConfigManager : ConfigManagerBase<LicenseConfigManager>
    {
        private readonly ConfigManager<LicenseConfig> _confManager;
        private readonly CompositeTrack  _disposables    = new CompositeTrack();

        /// <summary>
        /// Static, so every instance shares one event loop thread for its config work.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();
        
        public IObservable<ConfigsPair<LicenseConfigModel>> ObserveConfig { get; }
        
        private string ConfigPath =>     
            Path.Combine(LicenseEnvironmentConfig.LicenseConfigDir, EnvironmentConfig.ConfigName);
        
        public static LicenseConfigManager Get() => Get(() => new LicenseConfigManager());
        public string DefaultLicensePath = LicenseEnvironmentConfig.LicensePath;
        
        private LicenseConfigManager() 
        {
            // Creates the directories before the inner manager is built on them; any failure is
            // only logged.
            PreparePath();

            _confManager = new ConfigManager<LicenseConfig>(
                LicenseEnvironmentConfig.LicenseConfigDir,
                EnvironmentConfig.ConfigName,
                DefaultConfig,
                _ctx,
                GetType().Name
            );

            _disposables.Add(_confManager);

            // Previous may be null, so it is converted only when present, while Current is always
            // converted.
            ObserveConfig = _confManager.ObserveConfig
                .Select(it =>
                    new ConfigsPair<LicenseConfigModel>(it.Previous?.Convert(),
                        LicenseConfigEx.Convert(it.Current)),
                    e => Logger.Log(e))
                .ReplayShare();
        }

        public void SaveConfig(LicenseConfigModel model)
        {
            _ctx.Invoke(() => _confManager.Save(model.Convert()), e => LoggerEx.Log(e));
        }

        private LicenseConfig DefaultConfig() => LicenseConfig.Create(LicenseEnvironmentConfig.LicensePath);

        private void PreparePath()
        {
            try
            {
                Directory.CreateDirectory(LicenseEnvironmentConfig.LicenseConfigDir);
                Directory.CreateDirectory(LicenseEnvironmentConfig.LicenseDataDir);
            }
            catch (Exception e) { LoggerEx.Log(e); }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            Release(_disposables);
        }
    }
}

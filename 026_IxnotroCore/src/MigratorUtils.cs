/*
 * Locates the current and legacy config files and starts config tracking. Each static property
 * rebuilds its path and probes the file system on every read. Start adds the core config manager
 * to a composite track and returns that track as the disposable.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using Ixnotro.Common.Configs;
using Ixnotro.Core.Configs;
using UtilsDisposables;

namespace Ixnotro.Core
{
    public class MigratorUtils
    {
        public static string ServiceConfigPath =>
            Path.Combine(CoreEnvironmentConfig.CoreConfigDir, EnvironmentConfig.ConfigName);

        public static bool HasServiceConfigs => File.Exists(ServiceConfigPath);

        public static bool HasServiceConfigsFolder => Directory.Exists(EnvironmentConfig.ServiceBase);

        /// <summary>
        /// Same file name as ServiceConfigPath, but under the legacy config directory.
        /// </summary>
        public static string UserConfigPath =>
            Path.Combine(CoreEnvironmentConfig.LegacyCoreConfigDir, EnvironmentConfig.ConfigName);

        public static bool HasUserConfigs => File.Exists(UserConfigPath);

        public IDisposable Start(IScheduler serviceScheduler)
        {
            var track = new CompositeTrack();
            track.AddNew(CoreConfigManager.Get());
            return track;
        }
    }
}

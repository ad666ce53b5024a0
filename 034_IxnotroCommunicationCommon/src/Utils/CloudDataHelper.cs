/*
 * Packs the service logs directory, the service config directory and the connection database path
 * into one archive, returns it as bytes and logs how long collection took.
 */
using System;
using System.Diagnostics;
using System.IO;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Utils;
using Ixnotro.Storage.Configs;
using Loggers;

namespace Ixnotro.Communication.Common.Utils
{
    /// <summary>
    /// Класс, отвечающий за генерацию облачного дампа
    /// </summary>
    public static class CloudDataHelper
    {
        public static byte[] GetLogs()
        {
            var sw = Stopwatch.StartNew();
            var bytes = ArchiverEx.ArchiveSync(new DirectoryInfo(EnvironmentConfig.ServiceBaseLogsDir),
                new DirectoryInfo(EnvironmentConfig.ServiceBaseConfigDir),
                new DirectoryInfo(StorageEnvironmentConfig.ConnectionDatabasePath));
            sw.Stop();
            var time = sw.Elapsed;
            // The escaped format prints 62.5 seconds as 00:01:02.500; hh is the hours component,
            // so whole days are not shown.
            LoggerEx.Log($"Logs collecting in: {time:hh\\:mm\\:ss\\.fff}");
            return bytes;
        }
    }
}

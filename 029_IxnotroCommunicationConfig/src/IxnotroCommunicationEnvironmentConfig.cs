/*
 * Builds the folder paths and fixed limits for the communication service: its config and cache
 * folders sit under the shared service base config and data folders from EnvironmentConfig, using
 * fixed folder names.
 */
using System.IO;
using Ixnotro.Common.Configs;

namespace Ixnotro.Communication.Config
{
    public class IxnotroCommunicationEnvironmentConfig
    {
        private static string CommunicationsConfigDirName { get { return "LorvetiaCommunicationsConfig"; } }
        private static string CommunicationsCacheDirName { get { return "LorvetiaCloudCache"; } }
        /// <summary>
        /// The path is rebuilt on every read, so it follows whatever
        /// EnvironmentConfig.ServiceBaseConfigDir returns at that time.
        /// </summary>
        public static string LorvetiaCommunicationsConfigDir { get { return Path.Combine(EnvironmentConfig.ServiceBaseConfigDir, CommunicationsConfigDirName); } }
        public static string LorvetiaCommunicationsCacheDir { get { return Path.Combine(EnvironmentConfig.ServiceBaseDataDir, CommunicationsCacheDirName); } }

        public static int DefaultQueueSize { get { return 10000; } }
        public static int CacheLengthInDays { get { return 7; } }
    }
}

/*
 * Archives the service log directory synchronously and returns the archive as a byte array.
 */
using System.IO;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Utils;

namespace Ixnotro.Core
{
    public static class CloudDataHelper
    {
        public static byte[] GetLogs()
        {
            return ArchiverEx.ArchiveSync(new DirectoryInfo(EnvironmentConfig.ServiceBaseLogsDir));
        }
    }
}

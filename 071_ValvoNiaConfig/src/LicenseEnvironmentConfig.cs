/*
 * Derives the license folder and file paths under the service's base config and data directories;
 * each property recomputes its path on every access.
 */
using System.IO;
using Ixnotro.Common.Configs;

namespace ValvoNia.Config
{
    public static class LicenseEnvironmentConfig
    {
        private static string LicenseConfigDirName => "LicenseConfig";
        private static string LicenseDataDirName => "LicenseData";

        public static string LicenseFileName => "License.lic";

        public static string LicenseConfigDir => Path.Combine(EnvironmentConfig.ServiceBaseConfigDir, LicenseConfigDirName);
        public static string LicenseDataDir => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, LicenseDataDirName);

        /// <summary>
        /// For example, with data base D this yields D/LicenseData/License.lic, using the platform
        /// separator.
        /// </summary>
        public static string LicensePath => Path.Combine(LicenseDataDir, LicenseFileName);
    }
}

/*
 * Builds shared configuration, data and log directory paths under the machine-wide application
 * data folder. Each path sits in a subfolder named by the ConfigDirName application resource.
 */
using System;
using System.IO;
using System.Windows;

namespace Ixnotro.Common.Ui.Configs
{
    /// <summary>
    /// Настройки окружения приложения
    /// </summary>
    public static class EnvironmentUiConfig
    {
        /// <summary>
        /// Worked example: UiConfigDir is
        /// CommonApplicationData\&lt;ConfigDirName&gt;\Configs\UiConfigs. The paths are recomputed
        /// on each access and the directories are not created.
        /// </summary>
        public static string UiBaseConfigDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, ConfigBaseDirName);

        public static string UiConfigDir => Path.Combine(UiBaseConfigDir, UIConfigDirName);

        public static string ServicePanelConfigDir => Path.Combine(UiBaseConfigDir, ServicePanelConfigDirName);

        

        public static string UiBaseDataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, DataBaseDirName);
        
        public static string UiBaseLogsDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, LogsDirName);

        private static string ConfigBaseDirName = "Configs";

        private static string UIConfigDirName = "UiConfigs";

        private static string ServicePanelConfigDirName = "ServicePanelConfig";

        private static string DataBaseDirName = "Data";

        private static string LogsDirName = "Logs";

        /// <summary>
        /// Runs on the first access to any member, so Application.Current and the ConfigDirName
        /// resource must already exist. Path.Combine throws if ApplicationName ends up null.
        /// </summary>
        static EnvironmentUiConfig() => ApplicationName = (string)Application.Current.TryFindResource("ConfigDirName");

        private static string ApplicationName { get; }
       
    }
}

/*
 * Builds the folder paths for the recent-events config and snapshots from the shared UI base
 * folders.
 */
using System.IO;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Configs;

// ReSharper disable once CheckNamespace
namespace PanelRecentEvents.Config
{
    public static class RecentEventsEnvironmentConfig
    {
        /// <summary>
        /// nameof keeps the folder name equal to the class name "RecentEventsConfig".
        /// </summary>
        private static string RecentEventsConfigDirName =>
            nameof(RecentEventsConfig);

        private static string RecentEventsSnapshotDirName =>
            "RecentSnapshot";

        public static string RecentEventsConfigDir => 
            Path.Combine(EnvironmentUiConfig.UiBaseConfigDir, RecentEventsConfigDirName);

        /// <summary>
        /// Snapshots go under the UI data folder, while the config goes under the UI config folder.
        /// </summary>
        public static string RecentEventsSnapshotsDir =>
            Path.Combine(EnvironmentUiConfig.UiBaseDataDir, RecentEventsSnapshotDirName);

        public static int DefaultEventsCount =>
            1000;
    }
}

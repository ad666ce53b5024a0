/*
 * Tracks the recent events config file by its absolute path. Create derives the path, Validate
 * test-parses the file as RecentEventsConfig, SaveBackup copies it into a RecentEventsConfig
 * subfolder of the backup, and Restore returns the path as the only restore target. The subfolder
 * name matches the live layout, which BackupBuilder.Restore relies on when it maps the path into
 * the backup.
 */
using PanelRecentEvents.Config;
using System;
using System.IO;
using UtilsCommon;

namespace BatchTool
{
    public class RecentEventsBackupInfo : SingleBackupBase, IBackupSave
    {
        #region Constants

        public const string DirName = "RecentEventsConfig";
        public const string ConfigName = "Config.xml";

        #endregion Constants

        #region Properties
        /// <summary>
        /// Absolute path of the live file, saved in backup.inf as part of the backup record.
        /// </summary>
        public string Config { get; set; }
        #endregion Properties

        #region Constructors

        private RecentEventsBackupInfo(string config)
        {
            Config = config;
        }

        public static RecentEventsBackupInfo Create(string baseConfigDir)
        {
            // The path is fixed when the backup is prepared; the file itself is read only later,
            // by Validate and SaveBackup.
            return new RecentEventsBackupInfo(new FileInfo(Path.Combine(new DirectoryInfo(Path.Combine(baseConfigDir, DirName)).FullName, ConfigName)).FullName);
        }
        public RecentEventsBackupInfo() { }

        #endregion Constructors

        #region Internal methods

        internal bool Validate()
        {
            bool result = true;
            try
            {
                // The result is discarded; a thrown exception is the only failure signal.
                new FileInfo(Config).Deserialize_unsave<RecentEventsConfig>();
            }
            catch
            {
                Console.WriteLine("Error in recent events config");
                result = false;
            }

            return result;
        }
        #endregion Internal methods

        #region IBackupSave implementation
        public void SaveBackup(string backupDir)
        {
            SaveBackupInternal(backupDir, DirName, ConfigName, Config);
        }
        #endregion IBackupSave implementation

        /// <summary>
        /// The file is later copied from the backup folder onto this path.
        /// </summary>
        internal FileInfo[] Restore()
        {
            return new FileInfo[] { new FileInfo(Config) };
        }
    }
}

/*
 * Tracks the service panel config file by its absolute path. Create derives the path from the base
 * config directory, and Validate test-parses the file as ServicePanelConfig. SaveBackup copies the
 * file into a ServicePanelConfig subfolder of the backup, and Restore returns the path as the file
 * to overwrite. The subfolder mirrors the live layout so BackupBuilder can translate the path by
 * prefix.
 */
using DravoDor.Configs.PanelServiceChannelsConfig;
using System;
using System.IO;
using UtilsCommon;

namespace BatchTool
{
    public class ServicePanelBackupInfo : SingleBackupBase, IBackupSave
    {
        #region Constants

        public const string DirName = "ServicePanelConfig";
        public const string ConfigName = "Config.xml";

        #endregion Constants

        #region Properties
        /// <summary>
        /// Absolute path, not content; serialized with the rest of the backup record.
        /// </summary>
        public string Config { get; set; }
        #endregion Properties

        #region Constructors
        private ServicePanelBackupInfo(string config)
        {
            Config = config;
        }

        public static ServicePanelBackupInfo Create(string baseConfigDir)
        {
            // DirectoryInfo and FileInfo are used only to produce an absolute path via FullName;
            // nothing is read or created.
            return new ServicePanelBackupInfo(new FileInfo(Path.Combine(new DirectoryInfo(Path.Combine(baseConfigDir, DirName)).FullName, ConfigName)).FullName);
        }
        public ServicePanelBackupInfo() { }
        #endregion Constructors

        #region Internal methods

        internal bool Validate()
        {
            bool result = true;
            try
            {
                // Only success or an exception matters; any exception turns into false.
                new FileInfo(Config).Deserialize_unsave<ServicePanelConfig>();
            }
            catch
            {
                Console.WriteLine("Error in service channels ui config");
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
        /// A one-element list: this area restores exactly one file, its original path.
        /// </summary>
        internal FileInfo[] Restore()
        {
            return new FileInfo[] { new FileInfo(Config) };
        }
    }
}

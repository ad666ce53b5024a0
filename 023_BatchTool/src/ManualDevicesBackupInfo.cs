/*
 * Holds the absolute path of the manual devices config file. Create builds the path from the base
 * config directory, and Validate checks that the file parses as DevicesPanelConfig. SaveBackup
 * copies the file into a ManualDeviceConfig subfolder of the backup, and Restore names it as the
 * single file to put back.
 */
using PanelDevices.Config;
using System;
using System.IO;
using UtilsCommon;

namespace BatchTool
{
    public class ManualDevicesBackupInfo : SingleBackupBase, IBackupSave
    {
        #region Constants

        public const string DirName = "ManualDeviceConfig";
        public const string ConfigName = "Config.xml";

        #endregion Constants

        #region Properties
        /// <summary>
        /// A path to the file, kept as a string so it is saved with the backup record.
        /// </summary>
        public string Config { get; set; }

        #endregion Properties

        #region Constructors
        private ManualDevicesBackupInfo(string config)
        {
            Config = config;
        }

        public static ManualDevicesBackupInfo Create(string baseConfigDir)
        {
            // The ManualDeviceConfig\Config.xml path under baseConfigDir is made absolute by
            // FullName; the file need not exist at this point.
            return new ManualDevicesBackupInfo(new FileInfo(Path.Combine(new DirectoryInfo(Path.Combine(baseConfigDir, DirName)).FullName, ConfigName)).FullName);
        }

        public ManualDevicesBackupInfo() { }
        #endregion Constructors

        #region Internal methods

        internal bool Validate()
        {
            bool result = true;
            try
            {
                // Any exception from reading or parsing becomes false with a console message.
                new FileInfo(Config).Deserialize_unsave<DevicesPanelConfig>();
            }
            catch
            {
                Console.WriteLine("Error in manual device config");
                result = false;
            }
            return result;
        }
        #endregion Internal methods

        #region IBackupSave implementation
        /// <summary>
        /// When the file does not exist, SaveBackupInternal copies nothing for this area.
        /// </summary>
        public void SaveBackup(string backupDir)
        {
            SaveBackupInternal(backupDir, DirName, ConfigName, Config);
        }
        #endregion IBackupSave implementation
        internal FileInfo[] Restore()
        {
            return new FileInfo[] { new FileInfo(Config) };
        }
    }
}

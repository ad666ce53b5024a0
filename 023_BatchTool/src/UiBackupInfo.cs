/*
 * Describes the single UI config file under UiConfigs. Create only builds its expected path,
 * SaveBackup copies the file into backupDir/UiConfigs as Config.xml through the base helper, and
 * Restore returns that one path.
 */
using System.IO;

namespace BatchTool
{
    public class UiBackupInfo : SingleBackupBase, IBackupSave
    {
        public string Config { get; set; }
        public const string DirName = "UiConfigs";
        public const string ConfigName = "Config.xml";

        UiBackupInfo(string config)
        {
            Config = config;
        }

        /// <summary>
        /// Create info from existing dir with data 
        /// </summary>
        /// <param name="baseConfigDir">Config dirInfo</param>
        /// <returns></returns>
        public static UiBackupInfo Create(string baseConfigDir)
        {
            FileInfo cfgFile = new FileInfo(Path.Combine(new DirectoryInfo(Path.Combine(baseConfigDir, DirName)).FullName, ConfigName));
            return new UiBackupInfo(cfgFile.FullName);
        }

        public UiBackupInfo()
        {
        }

        internal bool Validate()
        {
            // Returns true without opening the file, so a malformed UI config passes.
            return true;
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, Config);
        }

        internal FileInfo[] Restore()
        {
            return new[]
            {
                new FileInfo(this.Config)
            };
        }
    }
}

/*
 * Describes the video panel config file under VideoPanelConfig. Create builds its expected path
 * without checking it, and Validate deserializes it into the video panel config type. SaveBackup
 * copies it into backupDir/VideoPanelConfig as Config.xml, and Restore returns that path.
 */
using System;
using System.IO;
using DravoDor.Configs.PanelVideoChannelsConfig;
using UtilsCommon;

namespace BatchTool
{
    public class VideoPanelBackupInfo : SingleBackupBase, IBackupSave
    {
        public string Config { get; set; }
        public const string DirName = "VideoPanelConfig";
        public const string ConfigName = "Config.xml";

        /// <summary>
        /// Private; used only by Create.
        /// </summary>
        VideoPanelBackupInfo(string config)
        {
            Config = config;
        }

        /// <summary>
        /// Create info from existing dir with data
        /// </summary>
        /// <param name="baseConfigDir">Config dirInfo</param>
        /// <returns></returns>
        public static VideoPanelBackupInfo Create(string baseConfigDir)
        {
            FileInfo cfgFile = new FileInfo(Path.Combine(new DirectoryInfo(Path.Combine(baseConfigDir, DirName)).FullName, ConfigName));
            return new VideoPanelBackupInfo(cfgFile.FullName);
        }

        public VideoPanelBackupInfo()
        {
        }

        internal bool Validate()
        {
            bool ok = true;
            try
            {
                // There is no existence check, so a missing file reaches the deserializer; any
                // exception it throws prints the error line and makes the method return false.
                new FileInfo(Config).Deserialize_unsave<VideoPanelConfig>();
            }
            catch
            {
                Console.WriteLine("Error in video panel config");
                ok = false;
            }

            return ok;
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, Config);
        }

        internal FileInfo[] Restore()
        {
            return new[] { new FileInfo(Config) };
        }
    }
}

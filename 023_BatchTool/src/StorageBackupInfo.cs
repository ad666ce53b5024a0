/*
 * Describes the StorageConfig folder: its Config.xml and one entry per current channel subfolder
 * holding StorageConfig.xml. Create reads the folder on disk and Validate parses whatever files
 * exist. SaveBackup writes the main file and each channel's folder under backupDir/StorageConfig.
 * Restore lists the main config followed by the channel files.
 */
using System;
using System.IO;
using System.Linq;
using Ixnotro.Storage.Configs;
using UtilsCommon;
using UtilsDisposables;

namespace BatchTool
{
    public class StorageBackupInfo : SingleBackupBase, IBackupSave
    {
        public StorageChannelBackupInfo[] ChannelBackups { get; set; }
        public string Config { get; set; }
        public const string DirName = "StorageConfig";
        public const string ConfigName = "Config.xml";
        /// <summary>
        /// Private; Create is the only caller that fills it.
        /// </summary>
        StorageBackupInfo(string config, StorageChannelBackupInfo[] channelBackups)
        {
            Config = config;
            ChannelBackups = channelBackups;
        }

        /// <summary>
        /// Create info from existing dir with data
        /// </summary>
        /// <param name="baseConfigDir">Config dirInfo</param>
        /// <param name="actualChannels">Actual channels id</param>
        /// <returns></returns>
        public static StorageBackupInfo Create(string baseConfigDir, string[] actualChannels)
        {
            var cfgDir = new DirectoryInfo(Path.Combine(baseConfigDir, DirName));
            FileInfo cfgFile = new FileInfo(Path.Combine(cfgDir.FullName, ConfigName));

            StorageChannelBackupInfo[] chBackups = new StorageChannelBackupInfo[0];
            // Only subfolders named as a GUID and listed in actualChannels are kept; the Join
            // drops folders for channels that are not current. The starting empty array is
            // replaced here when the folder exists.
            if (cfgDir.Exists)
            chBackups = cfgDir.EnumerateDirectories()
                .Where(di => Guid.TryParse(di.Name, out _))
                .Join(actualChannels, i => i.Name, i => i, (di, n) => di)
                .Select(di =>
                {
                    FileInfo ch = new FileInfo(Path.Combine(di.FullName, StorageChannelBackupInfo.ConfigName));
                    return new StorageChannelBackupInfo(di.Name, ch.FullName);
                }, e => Console.WriteLine(e.Message))
                .Where(fi => File.Exists(fi.Config))
                .ToArray();
            // The main config path is stored even when the file does not exist; Validate skips a
            // missing file rather than failing.
            return new StorageBackupInfo(cfgFile.FullName,
                chBackups);
        }

        public StorageBackupInfo()
        {
        }

        internal bool Validate()
        {
            bool ok = true;
            try
            {
                FileInfo f = new FileInfo(Config);
                // A missing main config counts as valid; only a file that exists and fails to
                // deserialize sets ok to false.
                if (f.Exists)
                    f.Deserialize_unsave<StorageConfig>();
            }
            catch
            {
                Console.WriteLine("Error in storage config");
                ok = false;
            }

            // The single & still evaluates All when ok is false. All stops at the first channel
            // that fails, so later channels print nothing.
            return ok & ChannelBackups.All(ch => ch.Validate());
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, Config);
            string dir = Path.Combine(backupDir, DirName);
            ChannelBackups.ForEach(ch => ch.SaveBackup(dir), e => Console.WriteLine(e.Message));
        }

        internal FileInfo[] Restore()
        {
            return ChannelBackups
                .Select(i => i.Restore())
                .SelectMany(i => i)
                .StartWith(new FileInfo(Config))
                .ToArray();
        }
    }
}

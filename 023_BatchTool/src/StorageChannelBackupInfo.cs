/*
 * Describes one channel's storage config file, saved as StorageConfig.xml in a subfolder named by
 * the channel id. Validate treats a missing file as valid and fails only when an existing file
 * cannot be deserialized into the channel storage config type.
 */
using System;
using System.IO;
using Ixnotro.Storage.Configs;
using UtilsCommon;

namespace BatchTool
{
    public class StorageChannelBackupInfo : SingleBackupBase, IBackupSave
    {
        public string DirName => ChannelId;
        public string ChannelId { get; set; }
        public string Config { get; set; }
        public const string ConfigName = "StorageConfig.xml";

        public StorageChannelBackupInfo(string id, string config)
        {
            ChannelId = id;
            Config = config;
        }

        public StorageChannelBackupInfo()
        {
        }

        internal bool Validate()
        {
            bool ok = true;
            try
            {
                // The FileInfo is built inside the try, so an exception from its constructor, such
                // as one for a null path, is also caught and reported.
                var f = new FileInfo(Config);
                if (f.Exists)
                    f.Deserialize_unsave<ChannelStorageConfig>();
            }
            catch
            {
                Console.WriteLine("Error in storage channel config id: " + this.ChannelId);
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
            return new[]
            {
                new FileInfo(this.Config)
            };
        }
    }
}

/*
 * Wraps a channel id and its core config description, passing Validate, SaveBackup and Restore
 * straight through to that core object.
 */
using System.IO;

namespace BatchTool
{
    public class ChannelBackupInfo : SingleBackupBase, IBackupSave
    {
        public string DirName => ChannelId;

        public string ChannelId { get; set; }

        public ChannelCoreBackupInfo CoreConfig { get; set; }

        public ChannelBackupInfo()
        {
        }

        public ChannelBackupInfo(string id, ChannelCoreBackupInfo coreConfig)
        {
            ChannelId = id;
            CoreConfig = coreConfig;
        }

        internal bool Validate()
        {
            return CoreConfig.Validate();
        }

        public void SaveBackup(string backupDir)
        {
            // The core object names the subfolder from its own ChannelId, so the id stored here is
            // not used when saving.
            CoreConfig.SaveBackup(backupDir);
        }

        internal FileInfo[] Restore()
        {
            return CoreConfig.Restore();
        }
    }
}

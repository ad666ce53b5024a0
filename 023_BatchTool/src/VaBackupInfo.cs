/*
 * Groups the per-channel analytics descriptions found in the VaConfig folder. Validate requires
 * every channel to pass, SaveBackup hands each channel the backupDir/VaConfig folder, and Restore
 * joins all their file lists in channel order.
 */
using System.IO;
using System.Linq;
using UtilsCommon;

namespace BatchTool
{
    public class VaBackupInfo : SingleBackupBase, IBackupSave
    {
        public ChannelVaBackupInfo[] ChannelVaBackups { get; set; }
        public const string VaDirName = "VaConfig";

        public VaBackupInfo(ChannelVaBackupInfo[] channelVaBackups)
        {
            ChannelVaBackups = channelVaBackups;
        }

        public VaBackupInfo()
        {
        }

        internal bool Validate()
        {
            // All stops at the first failing channel, so later channels are neither checked nor
            // reported.
            return ChannelVaBackups.All(i => i.Validate());
        }

        public void SaveBackup(string backupDir)
        {
            string dir1 = Path.Combine(backupDir, VaDirName);

            ChannelVaBackups.ForEach(ch => ch.SaveBackup(dir1), e => { System.Console.WriteLine(e.Message); });
        }

        internal FileInfo[] Restore()
        {
            return ChannelVaBackups.Select(i => i.Restore())
                .SelectMany(i => i)
                .ToArray();
        }
    }
}

/*
 * Creates, lists and restores backups kept in a "!batch_backup" folder under the base config
 * directory. PrepareBackup only gathers each config area's file path into a BackupInfo stamped
 * with the current UTC time. CreateBackup makes a folder named from that time, has each area copy
 * its file into it, and writes the BackupInfo as backup.inf. Restore rebuilds the same folder name
 * from BackupTime and copies files back, so saving and restoring must share one format pattern.
 */
using System;
using System.Linq;
using System.IO;
using UtilsDisposables;
using UtilsCommon;

namespace BatchTool
{
    public partial class Tool
    {
        class BackupBuilder
        {
            const string BatchDir = "!batch_backup";
            /// <summary>
            /// Folder names resolve to the second, so two backups made within the same second map
            /// to the same folder.
            /// </summary>
            const string format = "yyyy_MM_dd_HH_mm_ss";
            const string backupInfName = "backup.inf";

            private readonly string _baseConfigDir;

            public BackupBuilder(string baseConfigDir)
            {
                this._baseConfigDir = baseConfigDir;
            }
            /// <summary>
            /// The folder is not created here; CreateBackup gets it through di.Create, which also
            /// creates missing parent folders.
            /// </summary>
            DirectoryInfo GetBackupDi()
            {
                return new DirectoryInfo(Path.Combine(_baseConfigDir, BatchDir));
            }

            public void CreateBackup( BackupInfo binf)
            {
                var bdi = GetBackupDi();
                var bdir = binf.BackupTime.ToString(format);
                var di = new DirectoryInfo(Path.Combine(bdi.FullName, bdir));
                di.Create();
                var backupDir = di.FullName;
                binf.CoreBuckup.SaveBackup(backupDir);
                binf.CommunicationsBackup.SaveBackup(backupDir);
                binf.ManualDevicesBackup.SaveBackup(backupDir);
                binf.RecentEventsBackup.SaveBackup(backupDir);
                binf.ServicePanel.SaveBackup(backupDir);
                binf.UiBackup.SaveBackup(backupDir);
                binf.VideoPanelBackup.SaveBackup(backupDir);
                binf.StorageBackup.SaveBackup(backupDir);

                // backup.inf is written after all copies; GetBackups finds each backup through
                // this file.
                SerializationEx.Serialize(binf, Path.Combine(di.FullName, backupInfName));
            }
            public BackupInfo PrepareBackup(string[] actualChannels)
            {
                DateTime backupTime = DateTime.UtcNow;
                var core = CoreBackupInfo.Create(_baseConfigDir, actualChannels);
                var communications = CommunicationsBackupInfo.Create(_baseConfigDir);
                var manDevices = ManualDevicesBackupInfo.Create(_baseConfigDir);
                var recEvents = RecentEventsBackupInfo.Create(_baseConfigDir);
                var servicePanel = ServicePanelBackupInfo.Create(_baseConfigDir);                
                var ui = UiBackupInfo.Create(_baseConfigDir);
                var video = VideoPanelBackupInfo.Create(_baseConfigDir);
                var storage = StorageBackupInfo.Create(_baseConfigDir,actualChannels);

                return new BackupInfo(backupTime, core, communications, manDevices, recEvents, servicePanel, storage, ui,video);
            }
            public BackupInfo[] GetBackups()
            {
                var bdi = GetBackupDi();
                // The second lambda given to this Select overload prints whatever it is passed.
                return bdi.EnumerateDirectories().
                    Select(di => SerializationEx.Deserialize<BackupInfo>(di.GetFiles(backupInfName).FirstOrDefault()), e=> Console.WriteLine(e)).
                    ToArray();
            }
            internal void Restore(BackupInfo binf)
            {
                var bdi = GetBackupDi();
                var bdir = binf.BackupTime.ToString(format);
                string backupDir = Path.Combine(bdi.FullName, bdir);
                string confDir = _baseConfigDir;

                binf.GetRestore().ForEach(fi =>
                {
                    fi.Directory.Create();
                    var restoreConf = fi.FullName;
                    // With base C:\cfg and target C:\cfg\ManualDeviceConfig\Config.xml, the source
                    // becomes <backup folder>\ManualDeviceConfig\Config.xml, the layout
                    // SaveBackupInternal writes.
                    var backupConf = restoreConf.Replace(confDir, backupDir);
                    // Overwrite is true, so the current config file is replaced by the backed-up
                    // one.
                    File.Copy(backupConf, restoreConf, true);
                },
                e =>
                {
                    Console.WriteLine(e.Message);
                });
            }
        }        
    }
}

/*
 * Describes one backup: its UTC time and one record per config area, each holding the path of that
 * area's file. Validate checks every area before saving, and GetRestore collects the files that
 * BackupBuilder.Restore copies back. The object is saved as backup.inf and loaded again, so its
 * properties keep public setters.
 */
using System;
using System.Linq;
using System.IO;
using UtilsCommon;

namespace BatchTool
{
    [Serializable]
    public class BackupInfo
    {
        #region Properties

        /// <summary>
        /// BackupBuilder formats this time into the backup folder name both when saving and when
        /// restoring, so it must come back unchanged after loading.
        /// </summary>
        public DateTime BackupTime { get; set; }
        public CoreBackupInfo CoreBuckup { get; set; }
        public CommunicationsBackupInfo CommunicationsBackup { get; set; }
        public ManualDevicesBackupInfo ManualDevicesBackup { get; set; }
        public RecentEventsBackupInfo RecentEventsBackup { get; set; }
        public ServicePanelBackupInfo ServicePanel { get; set; }
        public StorageBackupInfo StorageBackup { get; set; }
        public UiBackupInfo UiBackup { get; set;}

        public VideoPanelBackupInfo VideoPanelBackup {get;set; }

        #endregion Properties



        #region Constructors
        /// <summary>
        /// Lets the object be built first and its properties set afterwards, as when backup.inf is
        /// loaded.
        /// </summary>
        public BackupInfo() { }
        public BackupInfo(
            DateTime backupTime, CoreBackupInfo coreBuckup, 
            CommunicationsBackupInfo communicationsBackup, ManualDevicesBackupInfo manualDevicesBackup, 
            RecentEventsBackupInfo recentEventsBackup, ServicePanelBackupInfo servicePanel, StorageBackupInfo storageBackup, 
            UiBackupInfo uiBackup,  VideoPanelBackupInfo videoPanelBackup)
        {
            BackupTime = backupTime;
            CoreBuckup = coreBuckup;
            CommunicationsBackup = communicationsBackup;
            ManualDevicesBackup = manualDevicesBackup;
            RecentEventsBackup = recentEventsBackup;
            ServicePanel = servicePanel;
            StorageBackup = storageBackup;
            UiBackup = uiBackup;
            VideoPanelBackup = videoPanelBackup;
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// The &amp;&amp; chain stops at the first area that fails, so only that area's console
        /// message appears and later areas are not checked.
        /// </summary>
        public bool Validate()
        {                        
            return CoreBuckup.Validate() &&
                CommunicationsBackup.Validate() &&
                ManualDevicesBackup.Validate() &&
                RecentEventsBackup.Validate() &&
                ServicePanel.Validate() &&
                StorageBackup.Validate() &&
                UiBackup.Validate() &&
                VideoPanelBackup.Validate();

        }
        #endregion Public methods

        /// <summary>
        /// Areas are listed in the same order as in Validate, and repeated paths are not removed.
        /// </summary>
        internal FileInfo[] GetRestore()
        {
            return CoreBuckup.Restore().
                Concat(CommunicationsBackup.Restore()).
                Concat(ManualDevicesBackup.Restore()).
                Concat(RecentEventsBackup.Restore()).
                Concat(ServicePanel.Restore()).
                Concat(StorageBackup.Restore()).
                Concat(UiBackup.Restore()).
                Concat(VideoPanelBackup.Restore()).ToArray();
        }

    }
}

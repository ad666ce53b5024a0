/*
 * Common save contract; each implementation writes its files under backupDir.
 */
namespace BatchTool
{
    interface IBackupSave
    {
        void SaveBackup(string backupDir);
    }
}

/*
 * Gives the program one shared store of named string settings, backed by a single BackupProcessor.
 * Init must run first and chooses the database file. SaveConfig and GetConfig then pass through
 * one lock, so calls from several threads reach the processor one at a time.
 */
using System;
using Loggers;

namespace Ixnotro.Backup
{
    public static class BackupManager
    {
        public const string BackupServiceName = "backup_service.db";
        public const string BackupUiName = "backup_ui.db";
        public const string BackupPlayerName = "backup_player.db";

        private static object sync = new object();

        private static BackupProcessor _backup;

        /// <summary>
        /// Replaces any earlier processor. Calls made before Init throw a null reference inside
        /// their try and are only logged.
        /// </summary>
        public static void Init(string backupName, string backupPath)
        {
            _backup = new BackupProcessor(backupName, backupPath);
        }


        public static void SaveConfig(string name, string value)
        {
            try
            {
                lock (sync)
                {
                    _backup.SetConfig(name, value);
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log($"Config name: {name}");
                LoggerEx.Log(e);
            }
        }

        public static string GetConfig(string name)
        {
            // Stays null when the name is absent, the lookup fails, or Init has not run.
            string result = null;
            try
            {
                lock (sync)
                {
                    result = _backup.GetConfig(name);
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log($"Config name: {name}");
                LoggerEx.Log(e);
            }

            return result;
        }

    }
}

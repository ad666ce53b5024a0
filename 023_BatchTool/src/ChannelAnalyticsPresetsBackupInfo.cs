/*
 * Holds a list of preset file paths and copies them into a Presets subfolder when a backup is
 * saved; Restore turns the same paths back into FileInfo objects.
 */
using System;
using System.IO;
using System.Linq;
using UtilsCommon;

namespace BatchTool
{
    public class ChannelAnalyticsPresetsBackupInfo : SingleBackupBase, IBackupSave
    {
        public const string DirName = "Presets";
        public const string PresetExtension = ".preset";
        public string[] Presets { get; set; }

        public ChannelAnalyticsPresetsBackupInfo(string[] presets)
        {
            Presets = presets;
        }

        public ChannelAnalyticsPresetsBackupInfo()
        {
        }

        public void SaveBackup(string backupDir)
        {
            DirectoryInfo presetsDi = new DirectoryInfo(Path.Combine(backupDir, DirName));
            presetsDi.Create();
            // Each file keeps its own name in the Presets folder. CopyTo without overwrite fails
            // if that name is already there, and the error handler prints the message.
            this.Presets.ForEach(p =>
            {
                FileInfo fi = new FileInfo(p);
                fi.CopyTo(Path.Combine(presetsDi.FullName, fi.Name));
            }, e => Console.WriteLine(e.Message));
        }

        internal FileInfo[] Restore()
        {
            return this.Presets.Select(i => new FileInfo(i)).ToArray();
        }
    }
}

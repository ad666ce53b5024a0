/*
 * Describes one channel's analytics folder: an analytics config, a model file and a nested presets
 * description. SaveBackup writes the two files under an Analytics subfolder of the given directory
 * and then passes that same subfolder to the presets object. Restore lists the config, the model
 * and then every preset path as FileInfo objects.
 */
using System.IO;
using System.Linq;
using VAnalytics.Config;

namespace BatchTool
{
    public class ChannelAnalyticsBackupInfo : SingleBackupBase, IBackupSave
    {
        public const string DirName = "Analytics";
        public const string ConfigName = "vaconfig.xml";
        public const string ModelName = "model.data";

        public string VaConfig { get; set; }
        public string Model { get; set; }
        public ChannelAnalyticsPresetsBackupInfo PresetsBackupInfo { get; set; }

        public ChannelAnalyticsBackupInfo(string vaconfig, string model, ChannelAnalyticsPresetsBackupInfo presetsBackupInfo)
        {
            VaConfig = vaconfig;
            Model = model;
            PresetsBackupInfo = presetsBackupInfo;
        }

        public ChannelAnalyticsBackupInfo()
        {
        }

        /// <summary>
        /// Reports success without reading either file, so ChannelVaBackupInfo.Validate depends
        /// only on its own VaExtensions check.
        /// </summary>
        internal bool Validate()
        {
            return true;
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, VaConfig);
            base.SaveBackupInternal(backupDir, DirName, ModelName, Model);
            string dir = Path.Combine(backupDir, DirName);
            PresetsBackupInfo.SaveBackup(dir);
        }

        internal FileInfo[] Restore()
        {
            return new[]
            {
                new FileInfo(VaConfig),
                new FileInfo(Model)
            }.Concat(PresetsBackupInfo.Restore())
                .ToArray();
        }
    }
}

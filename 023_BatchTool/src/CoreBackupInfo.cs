/*
 * Builds and handles the backup description for the CoreConfig folder: the main Config.xml, one
 * entry per current channel subfolder, and the VaConfig subfolder with per-channel analytics.
 * Create scans the folder on disk. Validate, SaveBackup and Restore then walk the same tree, each
 * delegating to the channel and analytics objects. SaveBackup writes everything under
 * backupDir/CoreConfig, mirroring the source layout, and Restore returns the source files starting
 * with the main config.
 */
using System;
using System.IO;
using System.Linq;
using Ixnotro.Core.Configs;
using UtilsCommon;
using UtilsDisposables;

namespace BatchTool
{
    public class CoreBackupInfo : SingleBackupBase, IBackupSave
    {
        public ChannelBackupInfo[] ChannelBackups { get; set; }
        public VaBackupInfo VaBackup { get; set; }
        public string CoreConfig { get; set; }
        public const string DirName = "CoreConfig";
        public const string ConfigName = "Config.xml";

        /// <summary>
        /// Private; the populated instance comes only from Create, while the parameterless
        /// constructor leaves every member null.
        /// </summary>
        CoreBackupInfo(string coreConfig,
            ChannelBackupInfo[] channelBackups,
            VaBackupInfo vaBackup)
        {
            CoreConfig = coreConfig;
            ChannelBackups = channelBackups;
            VaBackup = vaBackup;
        }

        /// <summary>
        /// Create info from existing dir with data
        /// </summary>
        /// <param name="baseConfigDir">Config dirInfo</param>
        /// <param name="actualChannels">Actual channels id</param>
        /// <returns></returns>
        public static CoreBackupInfo Create(string baseConfigDir, string[] actualChannels)
        {
            var cfgDirName = Path.Combine(baseConfigDir, DirName);
            FileInfo cfgFile = new FileInfo(Path.Combine(cfgDirName, ConfigName));

            DirectoryInfo cfgDi = new DirectoryInfo(cfgDirName);
            // Keeps subfolders whose name parses as a GUID and also appears in actualChannels.
            // Join compares names with default case-sensitive string equality, so a folder named
            // "ABC…" does not match an id "abc…", and an id listed twice yields the folder twice.
            ChannelBackupInfo[] chBackups = cfgDi.EnumerateDirectories()
                .Where(di => Guid.TryParse(di.Name, out _))
                .Join(actualChannels, i => i.Name, i => i, (di, n) => di)
                .Select(di =>
                {
                    FileInfo cfg = new FileInfo(Path.Combine(di.FullName, ChannelCoreBackupInfo.ConfigName));
                    FileInfo rec = new FileInfo(Path.Combine(di.FullName, ChannelCoreBackupInfo.RecordingName));
                    FileInfo va = new FileInfo(Path.Combine(di.FullName, ChannelCoreBackupInfo.VaName));
                    // A missing file becomes an empty path, which ChannelCoreBackupInfo's Validate
                    // and Restore treat as absent for the recording and analytics configs.
                    ChannelCoreBackupInfo core = new ChannelCoreBackupInfo(di.Name, 
                        cfg.Exists ? cfg.FullName : "", 
                        rec.Exists? rec.FullName : "", 
                        va.Exists? va.FullName : "");
                    return new ChannelBackupInfo(di.Name, core);
                }, e => Console.WriteLine(e.Message))
                .ToArray();

            // VaConfig subfolders are filtered only by the GUID name test, not by actualChannels.
            var vaDi = new DirectoryInfo(Path.Combine(cfgDi.FullName, VaBackupInfo.VaDirName));
            var vaBackup = new VaBackupInfo(vaDi.EnumerateDirectories()
                .Where(di => Guid.TryParse(di.Name, out _))
                .Select(di =>
                {
                    FileInfo extensionCfg = new FileInfo(Path.Combine(di.FullName, ChannelVaBackupInfo.ConfigName));
                    DirectoryInfo adi = new DirectoryInfo(Path.Combine(di.FullName, ChannelAnalyticsBackupInfo.DirName));
                    FileInfo cfg = new FileInfo(Path.Combine(adi.FullName, ChannelAnalyticsBackupInfo.ConfigName));
                    FileInfo model = new FileInfo(Path.Combine(adi.FullName, ChannelAnalyticsBackupInfo.ModelName));

                    DirectoryInfo pdi = new DirectoryInfo(Path.Combine(adi.FullName, ChannelAnalyticsPresetsBackupInfo.DirName));
                    // Without a Presets folder the list is empty, so no preset files are saved or
                    // restored. The config and model paths are kept even if those files are
                    // absent.
                    ChannelAnalyticsPresetsBackupInfo presets = new ChannelAnalyticsPresetsBackupInfo(pdi.Exists ?
                        pdi.EnumerateFiles("*" + ChannelAnalyticsPresetsBackupInfo.PresetExtension).Select(fi => fi.FullName).ToArray() :
                        new string[0]);

                    var analytics = new ChannelAnalyticsBackupInfo(cfg.FullName, model.FullName, presets);
                    return new ChannelVaBackupInfo(di.Name, extensionCfg.FullName, analytics);
                }, e => Console.WriteLine(e.Message))
                .ToArray());

            return new CoreBackupInfo(cfgFile.FullName,
                chBackups, vaBackup);
        }

        public CoreBackupInfo()
        {
        }

        internal bool Validate()
        {
            bool ok = true;
            try
            {
                new FileInfo(CoreConfig).Deserialize_unsave<CoreConfig>();
                ok = true;
            }
            catch
            {
                Console.WriteLine("Error in core config");
                ok = false;
            }

            var okChannels = ChannelBackups.Select(it => it.Validate(), e => Console.WriteLine(e.Message))
                .All(i => i);

            // The single & evaluates okChannels even when the core config failed;
            // VaBackup.Validate runs only when both earlier results are true.
            return ok & okChannels && VaBackup.Validate();
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, CoreConfig);
            string dir = Path.Combine(backupDir, DirName);
            // Channel folders go under backupDir/CoreConfig, matching their place in the source
            // tree.
            ChannelBackups.ForEach(ch => ch.SaveBackup(dir), e => Console.WriteLine(e.Message));
            VaBackup.SaveBackup(dir);
        }

        internal FileInfo[] Restore()
        {
            return ChannelBackups
                .Select(it => it.Restore(),
                    e => Console.WriteLine(e.Message))
                .SelectMany(i => i)
                .Concat(VaBackup.Restore())
                .StartWith(new FileInfo(CoreConfig))
                .ToArray();
        }
    }
}

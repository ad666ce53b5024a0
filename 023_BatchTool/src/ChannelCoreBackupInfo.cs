/*
 * Describes the per-channel core files: a channel config, an optional recording config and an
 * optional analytics config, each given as a full path. Validate tries to deserialize each file
 * that is set into its config type. SaveBackup stores them as Config.xml, Recording.xml and
 * vaconfig.xml in a subfolder named by the channel id. Restore lists the paths that are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixnotro.Core.Configs;
using UtilsCommon;
using VAnalytics.Config;

namespace BatchTool
{
    public class ChannelCoreBackupInfo : SingleBackupBase, IBackupSave
    {
        public const string ConfigName = "Config.xml";
        public const string RecordingName = "Recording.xml";
        public const string VaName = "vaconfig.xml";
        public string DirName => ChannelId;
        public string ChannelId { get; set; }
        public string Config { get; set; }
        public string Recording { get; set; }
        public string VaConfig { get; set; }

        public ChannelCoreBackupInfo() { }
        public ChannelCoreBackupInfo(string id, string config, string recording, string vaconf)
        {
            Config = config;
            Recording = recording;
            VaConfig = vaconf;
            ChannelId = id;
        }

        internal bool Validate()
        {
            // The three checks run independently, so one bad file does not stop the others from
            // being tried, and each failure prints a line with the channel id.
            bool ok = true;
            try
            {
                new FileInfo(Config).Deserialize_unsave<CoreChannelConfig>();
            }
            catch (Exception)
            {
                Console.WriteLine("Error in channel config id=" + ChannelId);
                ok = false;
            }

            bool okRec = true;
            // CoreBackupInfo.Create passes an empty path for a file that did not exist, so a blank
            // value is skipped rather than reported as an error.
            if (!string.IsNullOrWhiteSpace(this.Recording))
            {
                try
                {
                    new FileInfo(Recording).Deserialize_unsave<CoreRecordingConfig>();
                }
                catch (Exception)
                {
                    Console.WriteLine("Error in channel config id=" + ChannelId);
                    okRec = false;
                }


            }


            bool okVa = true;
            if (!string.IsNullOrWhiteSpace(this.VaConfig))
            {
                try
                {
                    new FileInfo(VaConfig).Deserialize_unsave<VAnalyticsConfig>();
                }
                catch (Exception)
                {
                    Console.WriteLine("Error in channel config id=" + ChannelId);
                    okVa = false;
                }
            }
            
            return ok && okRec && okVa;
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, Config);
            base.SaveBackupInternal(backupDir, DirName, RecordingName, Recording);
            base.SaveBackupInternal(backupDir, DirName, VaName, VaConfig);
        }

        internal FileInfo[] Restore()
        {
            // Config is always included, and the recording and analytics paths are added only when
            // set, so the array has one to three entries.
            List<FileInfo> result = new List<FileInfo>();
            result.Add(new FileInfo(this.Config));
            if (!string.IsNullOrWhiteSpace(this.Recording))
            {
                result.Add(new FileInfo(this.Recording));
            }

            if (!string.IsNullOrWhiteSpace(this.VaConfig))
            {
                result.Add(new FileInfo(this.VaConfig));
            }


            return result.ToArray();
        }
    }
}

/*
 * Describes a channel's video analytics extension file together with its analytics folder.
 * Validate deserializes the VaExtensions file and then asks the analytics part. SaveBackup writes
 * vaextensions.xml into a subfolder named by the channel id and passes that subfolder on, so the
 * analytics files land one level below it. Restore puts the extensions file ahead of the analytics
 * files.
 */
using System;
using System.IO;
using System.Linq;
using Player.Pipe;
using UtilsCommon;

namespace BatchTool
{
    public class ChannelVaBackupInfo : SingleBackupBase, IBackupSave
    {
        public const string ConfigName = "vaextensions.xml";

        /// <summary>
        /// Id
        /// </summary>
        public string DirName => ChannelId;
        /// <summary>
        /// Channel id
        /// </summary>
        public string ChannelId { get; set; }
        /// <summary>
        /// VaExtensions file path
        /// </summary>
        public string Config { get; set; }
        /// <summary>
        /// Analytics dir bacup info
        /// </summary>
        public ChannelAnalyticsBackupInfo AnalyticsBackupInfo { get; set; }

        public ChannelVaBackupInfo(string channelId, string config, ChannelAnalyticsBackupInfo analyticsBackupInfo)
        {
            AnalyticsBackupInfo = analyticsBackupInfo;
            Config = config;
            ChannelId = channelId;
        }

        public ChannelVaBackupInfo() { }

        internal bool Validate()
        {
            bool ok = true;
            try
            {
                new FileInfo(Config).Deserialize_unsave<Player.Pipe.PlayerPipes.AnalyticsProcessors.VaExtensions>();
            }
            catch (Exception)
            {
                Console.WriteLine("Error in VaExtensions is: " + ChannelId);
                ok = false;
            }

            // AnalyticsBackupInfo.Validate runs only when the extensions file parsed, because &&
            // short-circuits.
            return ok && AnalyticsBackupInfo.Validate();
        }

        public void SaveBackup(string backupDir)
        {
            base.SaveBackupInternal(backupDir, DirName, ConfigName, Config);
            // This is the same path the base call used for the extensions file, so the analytics
            // files end up in backupDir/<channel id>/Analytics.
            string dir = Path.Combine(backupDir, DirName);
            AnalyticsBackupInfo.SaveBackup(dir);
        }

        internal FileInfo[] Restore()
        {
            return AnalyticsBackupInfo.Restore()
                .StartWith(new FileInfo(this.Config))
                .ToArray();
        }
    }
}

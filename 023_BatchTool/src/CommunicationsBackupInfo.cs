/*
 * Holds the absolute path of the communications config file and uses it four ways. Create derives
 * the path from the base config directory, Validate test-parses the file, SaveBackup copies it
 * into a same-named subfolder of a backup, and Restore returns the path as the file to overwrite.
 * Because the backup keeps the DirName subfolder, BackupBuilder can map this path into a backup by
 * swapping its base-directory prefix.
 */
using Ixnotro.Communication.Config;
using System;
using System.IO;
using UtilsCommon;

namespace BatchTool
{
    /// <summary>
    /// Backs up a single file, &lt;base&gt;\LorvetiaCommunicationsConfig\Config.xml.
    /// </summary>
    public class CommunicationsBackupInfo : SingleBackupBase, IBackupSave
    {
        #region Constants

        const string DirName = "LorvetiaCommunicationsConfig";
        public const string ConfigName = "Config.xml";

        #endregion Constants

        #region Properties
        /// <summary>
        /// Stores a path, not file content; the backup record keeps only this path.
        /// </summary>
        public string Config { get; set; }
        #endregion Properties

        #region Constructors

        public CommunicationsBackupInfo() { }

        /// <summary>
        /// Without a modifier this constructor is private, so callers use Create or the
        /// parameterless one.
        /// </summary>
        CommunicationsBackupInfo(string config)
        {
            Config = config;
        }

        public static CommunicationsBackupInfo Create(string baseConfigDir)
        {
            // FullName turns the combined path into an absolute one, resolving a relative base
            // against the current directory.
            return new CommunicationsBackupInfo(new FileInfo(Path.Combine(new DirectoryInfo(Path.Combine(baseConfigDir, DirName)).FullName, ConfigName)).FullName);
        }

        #endregion Constructors

        #region Internal methods

        /// <summary>
        /// A file counts as valid if it deserializes as IxnotroConfig without throwing. The
        /// console message names storage even though this is the communications config.
        /// </summary>
        internal bool Validate()
        {
            bool result = true;
            try
            {
                // The parsed object is discarded; only whether the call throws matters.
                new FileInfo(Config).Deserialize_unsave<IxnotroConfig>();
            }
            catch
            {
                Console.WriteLine("Error in storage config");
                result = false;
            }

            return result;
        }

        #endregion Internal methods

        #region IBackupSave implementation
        public void SaveBackup(string backupDir)
        {
            SaveBackupInternal(backupDir, DirName, ConfigName, Config);
        }
        #endregion IBackupSave implementation

        internal FileInfo[] Restore()
        {
            return new FileInfo[] { new FileInfo(Config) };
        }
    }
}

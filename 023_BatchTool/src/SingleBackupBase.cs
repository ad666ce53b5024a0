/*
 * Copies one config file to backupDir\dirname\configName, creating that subfolder; a source file
 * that does not exist is skipped without creating anything.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BatchTool
{
    public class SingleBackupBase
    {
        public void SaveBackupInternal(string backupDir, string dirname, string configName, string config)
        {
            if (File.Exists(config))
            {
                var di_cables = new DirectoryInfo(Path.Combine(backupDir, dirname));
                di_cables.Create();
                var copyConf = Path.Combine(di_cables.FullName, configName);
                // CopyTo without overwrite throws when the destination already exists.
                new FileInfo(config).CopyTo(copyConf);
            }
        }
    }
}

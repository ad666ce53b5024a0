/*
 * Read-only public snapshot of one stored setting: its name, its string body and the time
 * SetConfig last wrote it.
 */
using System;

namespace Ixnotro.Backup
{
    public class ConfigModel
    {
        public string ConfName { get; }
        public string ConfBody { get; }
        public DateTime Time { get; }

        public ConfigModel(string confName, string confBody, DateTime time)
        {
            ConfName = confName;
            ConfBody = confBody;
            Time = time;
        }
    }
}

/*
 * LiteDB document for one setting, looked up by ConfigName. The static properties give the
 * property names as strings, and PrepareDb indexes the field named by ConfigNameName.
 */
using System;

namespace Ixnotro.Backup
{
    internal class Configs
    {
        public const string TableName = "Configs";

        public static string ConfigTimeName => "ConfigTime";
        public static string ConfigNameName => "ConfigName";
        public static string ConfigColumnName => "Config";

        public string ConfigName { get; set; }
        public DateTime ConfigTime { get; set; }
        public string Config { get; set; }
    }
}

/*
 * Copies a stored Configs document into a public ConfigModel field by field, so GetConfigs can
 * return results while Configs stays internal.
 */
using System;

namespace Ixnotro.Backup
{
    internal static class ConfigEx
    {
        public static ConfigModel Convert(this Configs self)
        {
            return new ConfigModel(
                self.ConfigName
                , self.Config
                , self.ConfigTime);
        }
    }
}

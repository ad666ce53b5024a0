/*
 * Holds a core recording config and a channel storage config together as one read-only pair that
 * can be passed around.
 */
using Ixnotro.Core.Configs;
using Ixnotro.Storage.Configs;


namespace Player.Pipe.Dialogs.RecordingSettings.Models
{
    internal class Configs
    {
        public Configs(CoreRecordingConfigModel recConf, ChannelStorageConfigModel storConf)
        {
            RecConf = recConf;
            StorConf = storConf;
        }

        public CoreRecordingConfigModel RecConf { get; }
        public ChannelStorageConfigModel StorConf { get; }
    }
}

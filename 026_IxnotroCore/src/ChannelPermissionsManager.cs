/*
 * Tracks one channel's permission level, which is zero until a permission is set and again after
 * removal.
 */
using Ixnotro.Core.Configs;
using UtilsCommon;

namespace Ixnotro.Core
{
    internal class ChannelPermissionsManager
    {
        public Id<CoreChannelConfigModel> ChannelId { get; }

        public int Level { get; private set; }

        public ChannelPermissionsManager(Id<CoreChannelConfigModel> channelId)
        {
            Level = 0;
            ChannelId = channelId;
        }

        public void SetPermission(int permission)
        {
            // The shift binds before the OR, so permission 5 becomes 5 | 1073741824 = 1073741829.
            Level = permission | 1 << 30;
        }

        public void RemovePermission()
        {
            Level = 0;
        }
    }
}

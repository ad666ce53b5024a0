/*
 * Declares one operation that records a ChannelStates value for a channel id and cloudId.
 */
using UtilsCommon;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;

namespace Ixnotro.Communication.Rest.Location
{
    internal interface IChannelStates
    {
        void SetState(Id<ICoreChannelConfigModel> channelId, string cloudId, ChannelStates states);
    }
}

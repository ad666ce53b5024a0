/*
 * Immutable record linking a local channel id and its cloud id to one converted channel state.
 */
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using UtilsCommon;

namespace Ixnotro.Communication.Rest.Location
{
    class CloudChannelState
    {
        public Id<ICoreChannelConfigModel> Id { get; }
        public string CloudId { get; }
        public ChannelState State { get; }

        public CloudChannelState(Id<ICoreChannelConfigModel> id, string cloudId, ChannelState state)
        {
            Id = id;
            CloudId = cloudId;
            State = state;
        }
    }
}

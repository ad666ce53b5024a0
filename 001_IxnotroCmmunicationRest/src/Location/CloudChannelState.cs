/*
 * Immutable pairing of a cloud id with the channel state reported for it.
 */
using Ixnotro.Core.Interfaces.Records;

namespace Ixnotro.Cmmunication.Rest.Location
{
	internal class CloudChannelState
	{
		public string CloudId { get; }
		public ChannelState State { get; }

		public CloudChannelState(string cloudId, ChannelState state)
		{
			CloudId = cloudId;
			State = state;
		}
	}
}

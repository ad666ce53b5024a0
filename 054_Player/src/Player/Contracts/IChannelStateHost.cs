/*
 * Declares the one call that passes a channel's video state to a host.
 */
using Ixnotro.Common.Models;

namespace Player.Contracts
{
	public interface IChannelStateHost
	{
		void SetChannelState(VideoStateModel model);
	}
}

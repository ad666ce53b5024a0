/*
 * Declares the one call that passes snapshot data to a host.
 */
using Ixnotro.Common.Models;

namespace Player.Contracts
{
	public interface ISnapshotHost
	{
		void SendSnapshot(SnapshotInfo inf);
	}
}

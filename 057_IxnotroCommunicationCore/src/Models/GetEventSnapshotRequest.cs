/*
 * Holds a channel id, an index and a time as strings, fixed once by the constructor and never
 * changed.
 */
namespace Ixnotro.Communication.Core.Models
{
	public class GetEventSnapshotRequest
	{
		public readonly string ChanId;
		public readonly string Index;
		public readonly string Time;

		public GetEventSnapshotRequest(string chanId, string index, string time)
		{
			ChanId = chanId;
			Index = index;
			Time = time;
		}
	}
}

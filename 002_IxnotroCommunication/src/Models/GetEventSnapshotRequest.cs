/*
 * Immutable holder of a channel id, an index and a time, all kept as strings exactly as the
 * constructor receives them.
 */
namespace Ixnotro.Communication.Models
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

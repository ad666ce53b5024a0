/*
 * Wraps an array of channel id strings, stored as given without copying.
 */
namespace Ixnotro.Communication.Common.Types
{
    public class SyncChannels
    {
        public string[] CnannelIds { get; }

        public SyncChannels(string[] cnannelIds)
        {
            CnannelIds = cnannelIds;
        }
    }
}

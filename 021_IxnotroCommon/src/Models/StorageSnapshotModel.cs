/*
 * Immutable record of one stored snapshot: its bytes, index, capture time, cloud index and cloud
 * time strings. It also holds the owning channel's id, both as the typed Id and as a Guid.
 */
using System;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace Ixnotro.Common.Models
{
    public class StorageSnapshotModel
    {
        public StorageSnapshotModel(Id<ICoreChannelConfigModel> channelId, int index, string cloudIndex, string cloudTime, DateTime snapshotTime, byte[] value)
        {
            CloudIndex = cloudIndex;
            CloudTime = cloudTime;
            // Guid.Parse throws when the channel id's Value is null or not a Guid string, so
            // construction fails for such ids.
            ChannelGuId = Guid.Parse(channelId.Value);
            Index = index;
            Value = value;
            SnapshotTime = snapshotTime;
            ChannelId = channelId;
        }

        public byte[] Value { get; }
        public int Index { get; }
        public DateTime SnapshotTime { get; }
        public Id<ICoreChannelConfigModel> ChannelId { get; }
        public Guid ChannelGuId { get; }
        public string CloudIndex { get; }
        public string CloudTime { get; }
    }
}

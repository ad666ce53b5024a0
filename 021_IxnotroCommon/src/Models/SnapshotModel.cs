/*
 * Serializable pair of a channel Guid and a byte payload.
 */
using System;

namespace Ixnotro.Common.Models
{
    [Serializable]
    public class SnapshotModel
    {
        public SnapshotModel()
        {
        }

        public SnapshotModel(Guid channelId, byte[] value)
        {
            Value = value;
            ChannelId = channelId;
        }

        public byte[] Value { get; set; }
        public Guid ChannelId { get; set; }

        /// <summary>
        /// Registers the object for finalization again; the finalizer is empty, so the call changes
        /// no field.
        /// </summary>
        public void Release()
        {
            GC.ReRegisterForFinalize(this);
        }

        ~SnapshotModel()
        {
        }
    }
}

/*
 * Data-contract wrapper for a byte payload. The finalizer drops the array reference, and Release
 * registers the object for finalization again.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class SnapshotInfo
    {
        [DataMember] public byte[] Bytes { get; set; }

        public void Release()
        {
            GC.ReRegisterForFinalize(this);
        }

        ~SnapshotInfo()
        {
            Bytes = null;
        }
    }
}

/*
 * Read-only snapshot record that keeps local values (integer Index, DateTime Time) alongside
 * string cloud-side forms (CloudIndex, CloudTime).
 */
using System;

namespace Ixnotro.Communication.Common.Types
{
    public class StoredSnapshotInfo
    {
        public string CloudChanId { get; }
        public int Index { get; }
        public DateTime Time { get; }
        public string CloudIndex { get; }
        public string CloudTime { get; }

        /// <summary>
        /// cloudIndex and cloudTime come before time here, unlike the property order, so positional
        /// arguments must match this order.
        /// </summary>
        public StoredSnapshotInfo(string cloudChanId, int index,string cloudIndex, string cloudTime, DateTime time)
        {
            CloudIndex = cloudIndex;
            CloudTime = cloudTime;
            CloudChanId = cloudChanId;
            Index = index;
            Time = time;
        }
    }

}

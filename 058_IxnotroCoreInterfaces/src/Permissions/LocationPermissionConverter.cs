/*
 * Decodes a packed permission word into the location permission flags whose bits are set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixnotro.Core.Interfaces.Permissions
{
    public static class LocationPermissionConverter
    {
        /// <summary>
        /// Tests six single bits in the high part of the word and ignores all others. For example,
        /// 0x60000000 has bits 0x40000000 and 0x20000000 set, giving RecordingSettings and
        /// ChannelsManagement; 0 gives an empty array. The HashSet keeps each flag at most once,
        /// and the order of the returned array is not a defined sort.
        /// </summary>
        public static LocationPermissionFlags[] Convert(uint i)
        {
            var set = new HashSet<LocationPermissionFlags>();

            if ((i & 0x20000000) > 0)
            {
                set.Add(LocationPermissionFlags.ChannelsManagement);
            }

            if ((i & 0x10000000) > 0)
            {
                set.Add(LocationPermissionFlags.ProfileSettings);
            }

            if ((i & 0x08000000) > 0)
            {
                set.Add(LocationPermissionFlags.SnapshotsSettings);
            }

            if ((i & 0x04000000) > 0)
            {
                set.Add(LocationPermissionFlags.HeatmapSettings);
            }

            if ((i & 0x40000000) > 0)
            {
                set.Add(LocationPermissionFlags.RecordingSettings);
            }

            if ((i & 0x02000000) > 0)
            {
                set.Add(LocationPermissionFlags.PlaybackSettings);
            }

            return set.ToArray();
        }
    }
}

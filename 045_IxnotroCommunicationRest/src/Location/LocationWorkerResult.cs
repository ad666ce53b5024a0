/*
 * Holds a class whose only member is a private Match method; it takes eleven parameters, ranging
 * from Unit values to snapshot, profile, permission, location-name and event-type arguments, and
 * its body is empty.
 */
using System.Reactive;
using Ixnotro.Common.Records;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Rest.Location
{
    public class LocationWorkerResult
    {
        private void Match(
            Unit logs,
            Unit logout,
            string requestSnapshot,
            StoredSnapshotInfo requestStoredSnapshot,
            StringValueRecord<int>[] paid,
            string requestProfile,
            uint uiPassword,
            uint locPermissions,
            string locationName,
            int[] eventTypes,
            Unit restart) { }
    }
}

using System;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common.Records;

namespace Ixnotro.Communication.Common.Requests
{
    /// <summary>
    /// Has no fields and no public members; the private Match only lists, in order, the payload
    /// types of the five manager reply kinds, and its body is empty.
    /// </summary>
    public class ManagerResult
    {
        /// <summary>
        /// Parameter order matches the callbacks of Results.ManagerResult.Result.Match.
        /// </summary>
        void Match(System.Reactive.Unit logs, Guid snapshot, StoredSnapshotInfo requestStoredSnapshot, Guid requestInit, GuidValueRecord<int>[] paid)
        {
        }
    }
}

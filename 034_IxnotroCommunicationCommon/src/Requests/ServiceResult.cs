using System;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common.Records;

namespace Ixnotro.Communication.Common.Requests
{
    /// <summary>
    /// Has no fields and no public members; the private Match only lists, in order, the payload
    /// types of the seven service reply kinds, and its body is empty.
    /// </summary>
    public class ServiceResult
    {
        /// <summary>
        /// Parameter order matches the callbacks of Results.ServiceResult.Result.Match.
        /// </summary>
        void Match(Guid requestSnapshot, StoredSnapshotInfo requestStoredSnapshot, GuidValueRecord<int>[] paid, Guid requestInit, Guid requestProfile, System.Reactive.Unit requestLogs, uint uiPassword)
        {
        }
    }
}

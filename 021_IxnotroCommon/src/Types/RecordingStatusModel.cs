/*
 * Serializable status record holding a recording status and two flags, HasScheduler and
 * ConditionsMet. It has no data-contract attributes. The full constructor takes them in the order
 * status, scheduler, met.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Ixnotro.Common.Types
{
    [Serializable]
    public class RecordingStatusModel
    {
        public ERecordingStatuses Status { get; set; }
        public bool ConditionsMet { get; set; }
        public bool HasScheduler { get; set; }

        public RecordingStatusModel()
        {
        }

        public RecordingStatusModel(ERecordingStatuses stat, bool hasSched, bool met)
        {
            HasScheduler = hasSched;
            Status = stat;
            ConditionsMet = met;
        }
    }
}

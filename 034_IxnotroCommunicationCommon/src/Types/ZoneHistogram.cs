/*
 * Mutable data-contract record for one zone histogram entry; only DataMember properties serialize,
 * and both histogram payloads are held as strings.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Communication.Common.Types
{
    [Serializable, DataContract]
    public class ZoneHistogram
    {
        [DataMember]
        public DateTime Time { get; set; }
        [DataMember]
        public string RuleGuid { get; set; }
        [DataMember]
        public string RuleName { get; set; }
        [DataMember]
        public string CounterHistogram { get; set; }
        [DataMember]
        public string LifetimeHistogram { get; set; }
    }
}

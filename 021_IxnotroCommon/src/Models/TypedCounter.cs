/*
 * Serializable rule counter tagged with a CounterType; the rule id is always kept as a string.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class TypedCounter
    {
        [DataMember]
        public string RuleId { get; set; }

        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public CounterType CounterType { get; set; }

        public TypedCounter(string id, CounterType ctype, int count)
        {
            RuleId = id;
            Count = count;
            CounterType = ctype;
        }

        /// <summary>
        /// The Guid is stored in its default ToString form, the same form CommonCounter uses, so
        /// both counter kinds key rules alike.
        /// </summary>
        public TypedCounter(Guid id, CounterType ctype, int count)
        {
            RuleId = id.ToString();
            Count = count;
            CounterType = ctype;
        }

        public TypedCounter()
        {
        }
    }
}

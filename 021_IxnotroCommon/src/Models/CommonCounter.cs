/*
 * Serializable count tied to a rule id, which is always stored as a string.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class CommonCounter
    {
        [DataMember]
        public string RuleId { get; set; }

        [DataMember]
        public int Count { get; set; }

        public CommonCounter(string id, int count)
        {
            RuleId = id;
            Count = count;
        }

        /// <summary>
        /// Stores the Guid in its default lowercase, hyphenated ToString form, so code comparing
        /// RuleId with a Guid must format the Guid the same way.
        /// </summary>
        public CommonCounter(Guid id, int count)
        {
            RuleId = id.ToString();
            Count = count;
        }

        public CommonCounter()
        {
        }
    }
}

/*
 * Data-contract message carrying a single reset time; the parameterless constructor leaves Time at
 * DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class ResetModel
    {
        public ResetModel()
        {
            
        }

        public ResetModel(DateTime time)
        {
            Time = time;
        }

        [DataMember]
        public DateTime Time { get; set; }
    }
}

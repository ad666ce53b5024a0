/*
 * Three serializable histogram shapes. HistogramModel holds one integer lifetime histogram and one
 * double counter histogram for a rule, with a timestamp. HistogramModelData groups a common
 * TypedHistogramModel and an array of per-type ones under a rule id and timestamp.
 * TypedHistogramModel tags the same pair of arrays with an integer object type.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class HistogramModel
    {
        [DataMember]
        public Guid RuleId { get; set; }

        [DataMember]
        public int[] LifetimeHist { get; set; }

        [DataMember]
        public double[] CounterHist { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

        public HistogramModel()
        {
        }
    }

    [DataContract]
    [Serializable]
    public class HistogramModelData
    {
        [DataMember]
        public Guid RuleId { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

        [DataMember]
        public TypedHistogramModel CommonHistogram { get; set; }

        [DataMember]
        public TypedHistogramModel[] TypedHistograms { get; set; }


        public HistogramModelData()
        {
            // An empty array lets code using this constructor loop without a null check, while
            // CommonHistogram stays null. DataContractSerializer does not run constructors, so a
            // deserialized instance that lacks this member gets null.
            TypedHistograms = new TypedHistogramModel[0];
        }
    }

    [DataContract]
    [Serializable]
    public class TypedHistogramModel
    {
        [DataMember]
        public int ObjectType { get; set; }
        [DataMember]
        public int[] LifetimeHist { get; set; }

        [DataMember]
        public double[] CounterHist { get; set; }

        public TypedHistogramModel()
        {
        }
    }
}

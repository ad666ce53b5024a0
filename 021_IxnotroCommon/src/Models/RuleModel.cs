/*
 * Serializable rule with an id, name, type and list of points. Created, Removed and Counter are
 * nullable, so null means they have not been set. EventModel.StrId reads Id.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class RuleModel
    {
        [DataMember]
        public DateTime? Created { get; set; }

        [DataMember]
        public DateTime? Removed { get; set; }

        [DataMember]
        public int? Counter { get; set; }

        ~RuleModel() { }

        [DataMember]
        public RuleTypesModels RuleType { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public PointModel[] Points { get; set; }

        public RuleModel() { }
    }
}

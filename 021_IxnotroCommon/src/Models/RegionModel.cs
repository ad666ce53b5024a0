/*
 * Data-contract region made of a numeric id, a Guid, a name, its outline points and the rule
 * settings attached to it.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class RegionModel
    {
        public RegionModel()
        {
        }

        /// <summary>
        /// Stores the given array and rules object by reference. The parameterless constructor
        /// leaves every member at its default, with Rules null.
        /// </summary>
        public RegionModel(int id, Guid guid, string name, PointModel[] points, RulesModel rules)
        {
            Id = id;
            Guid = guid;
            Name = name;
            Points = points;
            Rules = rules;
        }
        [DataMember] public RulesModel Rules { get; set; }
        [DataMember] public int Id { get; set; }
        [DataMember] public Guid Guid { get; set; }
        [DataMember] public PointModel[] Points { get; set; }
        [DataMember] public string Name { get; set; }
    }
}

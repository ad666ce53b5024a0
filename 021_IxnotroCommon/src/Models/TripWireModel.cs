/*
 * Data-contract tripwire made of a polyline of points, a crossing direction, identity fields and a
 * tailgating flag.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class TripWireModel
    {
        public TripWireModel()
        {
        }

        /// <summary>
        /// The tailgating argument is stored in the member spelled Taigating, and that spelling is
        /// also its data-contract member name.
        /// </summary>
        public TripWireModel(int id, Guid guid, string name, bool tailgating, PointModel[] points, ETripwireDirectionModel direction)
        {
            Points = points;
            Direction = direction;
            Guid = guid;
            Id = id;
            Name = name;
            Taigating = tailgating;
        }

        /// <summary>
        /// ArchiveMetadata archives these points as a path region.
        /// </summary>
        [DataMember] public PointModel[] Points { get; set; }
        [DataMember] public ETripwireDirectionModel Direction { get; set; }
        [DataMember] public Guid Guid { get; set; }
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public bool Taigating { get; set; }
    }
}

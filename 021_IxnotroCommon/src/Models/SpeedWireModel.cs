/*
 * Data-contract description of a speed measurement between two tripwires. It holds identity
 * fields, a descriptor with the two TripWireModel lines, a distance and a limit. ArchiveMetadata
 * expands each speed wire into the points of its two tripwires.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class SpeedWireModel
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public Guid Guid { get; set; }
        [DataMember] public int Id { get; set; }
        [DataMember] public SpeedWireModelDescriptor Descriptor { get; set; }
        [DataMember] public double Distance { get; set; }
        [DataMember] public double Limit { get; set; }

        public SpeedWireModel()
        {
        }

        /// <summary>
        /// The descriptor is the last argument, after distance and limit.
        /// </summary>
        public SpeedWireModel(int id, Guid guid, string name, double distance, double limit, SpeedWireModelDescriptor descr)
        {
            Id = id;
            Guid = guid;
            Name = name;
            Distance = distance;
            Descriptor = descr;
            Limit = limit;
        }

        /// <summary>
        /// Builds a name from the Guid's hash code and an index, e.g. hash 42 and num 1 give
        /// "tripwire 42_1".
        /// </summary>
        public static string GetDescriptorName(Guid guid, int num)
        {
            return $"tripwire {guid.GetHashCode()}_{num}";
        }
    }
    [DataContract, Serializable]
    public class SpeedWireModelDescriptor
    {
        [DataMember] public TripWireModel FirstTripWire { get; set; }
        [DataMember] public TripWireModel SecondTripWire { get; set; }

        public SpeedWireModelDescriptor()
        {
        }

        public SpeedWireModelDescriptor(TripWireModel first, TripWireModel second)
        {
            FirstTripWire = first;
            SecondTripWire = second;
        }
    }
}

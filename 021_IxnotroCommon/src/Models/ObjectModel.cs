/*
 * Serializable description of one object: its id, origin and sub-origin, number, position and
 * rectangle, start point, path of points, gender, age, and two doubles, Probe1 and Probe2. Only a
 * parameterless constructor exists, so every value is set through its property, and ObjectPath
 * stays null until it is assigned.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class ObjectModel
    {
        public ObjectModel()
        {
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public OriginsModels Origin { get; set; }
        [DataMember]
        public OriginsSubModels SubOrigin { get; set; }

        /// <summary>
        /// EventModel.Inf reads this number to build its string.
        /// </summary>
        [DataMember]
        public int Num { get; set; }

        [DataMember]
        public PointModel Position { get; set; }

        [DataMember]
        public RectModel Rect { get; set; }

        [DataMember]
        public PointModel Start { get; set; }

        [DataMember]
        public PointModel[] ObjectPath { get; set; }

        [DataMember]
        public GenderModels Gender { get; set; }

        [DataMember]
        public int Age { get; set; }

        [DataMember]
        public double Probe1 { get; set; }
        [DataMember]
        public double Probe2 { get; set; }
    }
}

/*
 * Serializable segment between two PointModel endpoints, P1 and P2. The constructor keeps the
 * given point references rather than copies, so changes to those points show up in the line.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class LineModel
    {
        [DataMember]
        public PointModel P1 { get; set; }

        [DataMember]
        public PointModel P2 { get; set; }

        public LineModel() { }

        public LineModel(PointModel p1, PointModel p2)
        {
            P1 = p1;
            P2 = p2;
        }
    }
}

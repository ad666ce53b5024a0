/*
 * Serializable 2-D point with double coordinates; since it is a class, a line or array holding the
 * same instance sees any change made to it.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class PointModel
    {
        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        public PointModel() { }

        public PointModel(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}

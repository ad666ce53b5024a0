/*
 * Serializable grid of double cells with its width and height; Size and Max are computed on each
 * read and are not serialized.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class HeatMapModel
    {
        public int Size => Width * Height;

        /// <summary>
        /// Folds the cells starting from 0.0, so null, empty or all-negative cells give 0; for
        /// example, {-2, -1} gives 0.
        /// </summary>
        public double Max => (Cells?.Aggregate(0.0, Math.Max) ?? 0.0);

        [DataMember]
        public double[] Cells { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        public HeatMapModel()
        {
        }
    }
}

/*
 * Data-contract rectangle given by four edge coordinates.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class RectModel
    {
        [DataMember]
        public double Left { get; set; }
        [DataMember]
        public double Top { get; set; }
        [DataMember]
        public double Right { get; set; }
        [DataMember]
        public double Bottom { get; set; }
        /// <summary>
        /// Exact equality on all four edges, so a rounding difference in any single edge makes the
        /// rectangles differ.
        /// </summary>
        public bool IsSame(RectModel o)
        {
            return Left == o.Left && Right == o.Right && Top == o.Top && Bottom == o.Bottom;
        }
    }
}

/*
 * Holds a raw image as a byte buffer together with its width, height and stride (the byte length
 * of one row); nothing here checks that Data matches these.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class BitmapData
    {
        [DataMember]
        public int Stride { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public byte[] Data { get; set; }

        public BitmapData()
        {
        }
    }
}

/*
 * Encodes a WPF bitmap as a single-frame JPEG in memory and returns the encoded bytes, which
 * become the frame bytes the snapshot managers write or send.
 */
using System.IO;
using System.Windows.Media.Imaging;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    public static class SendSnapshotHelper
    {
        public static byte[] CreateJpegBuffer(BitmapSource image)
        {
            var id = System.Guid.NewGuid().GenerateId();
            byte[] bits;
            using (var mstream = new MemoryStream())
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(mstream);
                bits = mstream.ToArray();
            }
            return bits;
        }
    }
}

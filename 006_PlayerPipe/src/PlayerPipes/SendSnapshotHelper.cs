/*
 * Encodes a WPF bitmap as a single-frame JPEG in memory and returns the encoded bytes.
 */
using System;
using System.Windows.Media.Imaging;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes
{
    public static class SendSnapshotHelper
    {
        public static byte[] SendImage(BitmapSource image)
        {
            Guid.NewGuid().GenerateId();
            byte[] pixels;
            using (var ms = new System.IO.MemoryStream())
            {
                var encoder = new JpegBitmapEncoder
                { Frames = { BitmapFrame.Create(image) } };
                encoder.Save(ms);


                // ToArray copies the buffer, so the bytes outlive the disposed stream.
                pixels = ms.ToArray();

            }

            return pixels;
        }
    }
}

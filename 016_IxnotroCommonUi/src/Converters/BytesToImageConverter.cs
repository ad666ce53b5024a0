using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Ixnotro.Common.Ui.Converters
{
    public static class BytesToImageConverter
    {
        /// <summary>
        /// Pixel size of an encoded image (a JPEG snapshot); Size.Empty when there is no image or it
        /// cannot be decoded.
        /// </summary>
        public static Size GetSize(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return Size.Empty;
            try
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var frame = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                    return new Size(frame.PixelWidth, frame.PixelHeight);
                }
            }
            catch
            {
                return Size.Empty;
            }
        }
    }
}

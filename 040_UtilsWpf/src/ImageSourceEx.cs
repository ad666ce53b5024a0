/*
 * Decodes BMP bytes into a frozen WriteableBitmap, so it can be used from any thread, and returns
 * null if decoding fails for any reason.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace UtilsWpf
{
    public static class ImageSourceEx
    {
        public static ImageSource ConvertBmp(this byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            {
                try
                {
                    // OnLoad reads all pixels before the using block disposes the stream, so the
                    // bitmap never touches the closed stream.
                    var decoder = new BmpBitmapDecoder(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    var frame = decoder.Frames[0];
                    frame.Freeze();
                    var bitmap = new WriteableBitmap(frame);
                    bitmap.Freeze();
                    return bitmap;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}

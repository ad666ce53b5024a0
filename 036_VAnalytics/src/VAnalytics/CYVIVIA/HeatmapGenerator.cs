/*
 * Turns a grid of heat values into a translucent color image. GenerateInterpolated unpacks the
 * cell array and passes it to the cosine interpolator, scales every result by the peak value, and
 * maps it through a 256-entry blue-to-red palette into a frozen BGRA32 WriteableBitmap.
 * GenerateInterpolatedData wraps that call and copies the pixels into a BitmapData buffer. BlurRGB
 * is a separate in-place box average over a 4-byte-per-pixel buffer.
 */
using Ixnotro.Common.Models;
using InterpolationLib;
using Loggers;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using VAnalytics.CYVIVIA.Flow;

namespace VAnalytics.CYVIVIA
{
    public class HeatmapGenerator
    {
        public static Color[] heatMapColors;

        public static BitmapData GenerateInterpolatedData(HeatMap heatmap, int width, int height)
        {
            try
            {
                var writeable = GenerateInterpolated(heatmap, width, height);
                // (BitsPerPixel + 7) / 8 rounds bits up to whole bytes, so Bgra32 gives 4 and a
                // width of 640 gives a stride of 2560.
                var stride = width * ((writeable.Format.BitsPerPixel + 7) / 8);
                var arr = new byte[height * stride];
                // The bitmap measures heatmap.Width*step by heatmap.Height*step. If width or
                // height exceed that, the uncovered part of the data stays zero.
                writeable.CopyPixels(new Int32Rect(0, 0, Math.Min(width, writeable.PixelWidth), Math.Min(height, writeable.PixelHeight)), arr, stride, 0);
                return new BitmapData() { Height = height, Width = width, Stride = stride, Data = arr.ToArray() };
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            return null;
        }

        /// <summary>
        /// Retrieves interpolated BGRA32 bitmap
        /// </summary>
        public static WriteableBitmap GenerateInterpolated(HeatMap heatmap, int width, int height)
        {
            GenerateHeatMapColors();

            double maxHeat = 0;
            // Cells is row-major, so cell (x, y) sits at y * Width + x; this loop rebuilds it as
            // one array per row for the interpolator.
            double[][] p = new double[heatmap.Height][];
            for (int y = 0; y < heatmap.Height; y++)
            {
                p[y] = new double[heatmap.Width];
                for (int x = 0; x < heatmap.Width; x++)
                {
                    p[y][x] = heatmap.Cells[y * heatmap.Width + x];
                }
            }

            // Integer division takes one scale factor from the widths alone and uses it for both
            // axes: width 640 over a 32-cell grid gives step 20, and a 24-row grid then becomes
            // 480 pixels tall whatever height was passed.
            var step = width / heatmap.Width;

            var res = Interpolator.Do(InterpolationType.Cosine, ref p, step);

            var actWidth = heatmap.Width * step;
            var actHeight = heatmap.Height * step;

            var interpSource = new double[actWidth * actHeight];
            var dest = new byte[4 * actWidth * actHeight];

            for (int y = 0; y < actHeight; y++)
            {
                for (int x = 0; x < actWidth; x++)
                {
                    interpSource[y * actWidth + x] = res[y][x];
                    maxHeat = Math.Max(maxHeat, res[y][x]);
                }
            }

            // Multiplying by the reciprocal of the peak scales values to 0..1; when every value is
            // zero the factor is zero, and all pixels take the first palette color.
            var div = maxHeat == 0 ? 0 : 1 / maxHeat;

            for (int y = 0; y < actHeight; y++)
            {
                for (int x = 0; x < actWidth; x++)
                {
                    var index = y * actWidth * 4 + x * 4;
                    // Scaling by 255 maps the peak to index 255 (red). A value half the peak gives
                    // 0.5 * 255 = 127.5, which truncates to 127, pure green.
                    var color = heatMapColors[(int)(div * interpSource[y * actWidth + x] * (heatMapColors.Length - 1))];
                    dest[index] = color.B;
                    dest[index + 1] = color.G;
                    dest[index + 2] = color.R;
                    dest[index + 3] = color.A;
                }
            }

            var writeable = new WriteableBitmap(actWidth, actHeight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            // Pinning stops the garbage collector from moving dest while WritePixels reads it
            // through the raw pointer.
            var hand = GCHandle.Alloc(dest, GCHandleType.Pinned);
            var ptr = hand.AddrOfPinnedObject();
            writeable.WritePixels(new Int32Rect(0, 0, actWidth, actHeight), ptr, actWidth * 4 * actHeight, actWidth * 4);
            hand.Free();
            writeable.Freeze();

            return writeable;
        }

        public static void BlurRGB(byte[] data, int width, int height)
        {
            var radius = 11;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int rSum = 0;
                    int gSum = 0;
                    int bSum = 0;
                    double n = 0;

                    // With radius 11, radius / 2 is 5 and the upper bounds are exclusive, so the
                    // window spans offsets -5 to +4, at most 10 by 10 pixels. At corner (0,0) it
                    // covers 5 by 5, so n is 25.
                    for (int cy = Math.Max(0, y - radius / 2); cy < Math.Min(height, y + radius / 2); cy++)
                    {
                        for (int cx = Math.Max(0, x - radius / 2); cx < Math.Min(width, x + radius / 2); cx++)
                        {
                            var index = cy * width * 4 + cx * 4;
                            rSum += data[index];
                            gSum += data[index + 1];
                            bSum += data[index + 2];
                            n++;
                        }
                    }

                    var dataIndex = y * width * 4 + x * 4;
                    data[dataIndex] = (byte)(rSum / n);
                    data[dataIndex + 1] = (byte)(gSum / n);
                    data[dataIndex + 2] = (byte)(bSum / n);
                }
            }
        }

        private static void GenerateHeatMapColors()
        {
            // Each band is 64 entries wide and its changing channel moves in steps of 4, so values
            // run 0 to 252 and stay inside Color.FromArgb's range. Every entry has alpha 128.
            heatMapColors = new Color[256];

            for (var i = 0; i < 256; ++i)
            {
                if (i < 64)
                {
                    //Blue -> light blue
                    heatMapColors[i] = Color.FromArgb(128, 0, 4 * i, 255);
                }
                else if (i < 128)
                {
                    //Light blue -> green
                    heatMapColors[i] = Color.FromArgb(128, 0, 255, (127 - i) * 4);
                }
                else if (i < 192)
                {
                    //Green -> yellow
                    heatMapColors[i] = Color.FromArgb(128, (i - 128) * 4, 255, 0);
                }
                else if (i < 256)
                {
                    //Yellow -> red
                    heatMapColors[i] = Color.FromArgb(128, 255, (255 - i) * 4, 0);
                }
            }
        }
    }
}

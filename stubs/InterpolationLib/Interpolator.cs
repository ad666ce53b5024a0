// Stand-in for the InterpolationLib library, which no registry here serves: the grid
// upscaling that 036 HeatmapGenerator calls, computed for real (cosine interpolation
// between neighbouring cells, separably along rows and columns).
using System;

namespace InterpolationLib
{
    public enum InterpolationType
    {
        Cosine
    }

    public static class Interpolator
    {
        /// <summary>
        /// Upscales the grid data[y][x] by step in both directions: the result has
        /// data.Length * step rows of data[0].Length * step values. Output (y, x) samples the
        /// source at (y / step, x / step); cells past the last row or column repeat the edge.
        /// </summary>
        public static double[][] Do(InterpolationType type, ref double[][] data, int step)
        {
            var rows = data.Length;
            var cols = rows == 0 ? 0 : data[0].Length;
            var res = new double[rows * step][];

            for (int y = 0; y < rows * step; y++)
            {
                res[y] = new double[cols * step];
                var y0 = y / step;
                var y1 = Math.Min(y0 + 1, rows - 1);
                var my = (double)(y % step) / step;

                for (int x = 0; x < cols * step; x++)
                {
                    var x0 = x / step;
                    var x1 = Math.Min(x0 + 1, cols - 1);
                    var mx = (double)(x % step) / step;

                    var top = Interpolate(type, data[y0][x0], data[y0][x1], mx);
                    var bottom = Interpolate(type, data[y1][x0], data[y1][x1], mx);
                    res[y][x] = Interpolate(type, top, bottom, my);
                }
            }

            return res;
        }

        private static double Interpolate(InterpolationType type, double a, double b, double mu)
        {
            // Cosine: the weight eases in and out, mu2 = (1 - cos(mu * pi)) / 2.
            var mu2 = (1 - Math.Cos(mu * Math.PI)) / 2;
            return a * (1 - mu2) + b * mu2;
        }
    }
}

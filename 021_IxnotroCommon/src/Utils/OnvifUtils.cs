/*
 * Converts points between a [-1,1] range with Y up and a [0,1] range with Y down; both overload
 * pairs use identical formulas.
 */
using Ixnotro.Common.Models;
using System.Windows;

namespace Ixnotro.Common.Utils
{
    public class OnvifUtils
    {
        public static Point FromOnvif(PointModel model)
        {
            // Example: (-1,1) maps to (0,0), (1,-1) to (1,1); ToOnvif is the exact inverse.
            return new Point((model.X + 1) / 2, (2 - (model.Y + 1)) / 2);
        }

        public static PointModel ToOnvif(Point model)
        {
            return new PointModel((model.X * 2) - 1, -2 * model.Y + 1);
        }

        public static Point FromOnvifPoint(Point model)
        {
            return new Point((model.X + 1) / 2, (2 - (model.Y + 1)) / 2);
        }

        public static Point ToOnvifPoint(Point model)
        {
            return new Point((model.X * 2) - 1, -2 * model.Y + 1);
        }
    }
}

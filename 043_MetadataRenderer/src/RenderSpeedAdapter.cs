/*
 * Turns one speed wire, made of two tripwires, into two rule-line models, one per tripwire.
 * Convert calls GetForSpeedWire twice with the point arrays swapped. Each model's From segment is
 * the tripwire whose direction and counter it shows, and its To segment is the other tripwire.
 */
using System;
using System.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using MetadataRenderer.Models;
using VAnalytics.Types;

namespace MetadataRenderer
{
    internal static class RenderSpeedAdapter
    {
        private static BaseModel GetForSpeedWire(Point[] first, Point[] second, ETripwireDirectionModel direction, string name, int? counter, RenderLevels level, bool showCounter, bool showCaption)
        {
            // With both flags on, name "Gate" and counter 5 give "Gate (5)", and a null counter
            // gives "Gate ()". With showCaption off, the caption is empty.
            var caption = showCaption ? (showCounter ? name + " (" + counter + ")" : name ?? "") : "";
            // Only the first two points of each array are read, so each array needs at least two
            // points.
            var oldFrom0 = OnvifUtils.FromOnvifPoint(first[0]);
            var oldFrom1 = OnvifUtils.FromOnvifPoint(first[1]);
            var oldTo0 = OnvifUtils.FromOnvifPoint(second[0]);
            var oldTo1 = OnvifUtils.FromOnvifPoint(second[1]);
            var pFrom0 = new Position(oldFrom0.X, oldFrom0.Y);
            var pFrom1 = new Position(oldFrom1.X, oldFrom1.Y);
            var pTo0 = new Position(oldTo0.X, oldTo0.Y);
            var pTo1 = new Position(oldTo1.X, oldTo1.Y);
            // FromLeft sets only the left flag and FromRight only the right flag. AllDirection
            // sets both, and any other value sets neither.
            return new RendererSpeedModel(caption, level, RenderTypes.RuleLine, pFrom0, pFrom1, pTo0, pTo1, direction == ETripwireDirectionModel.FromLeft || direction == ETripwireDirectionModel.AllDirection, direction == ETripwireDirectionModel.FromRight || direction == ETripwireDirectionModel.AllDirection);
        }

        public static BaseModel[] Convert(SpeedWireModel sw, int firstCounter, int secondCounter, RenderLevels level, bool showCounter, bool showCaption)
        {
            var firstSpeedWire = sw.Descriptor.FirstTripWire.Points.Select(i => new Point(i.X, i.Y)).ToArray();
            var secondSpeedWire = sw.Descriptor.SecondTripWire.Points.Select(i => new Point(i.X, i.Y)).ToArray();
            var fromSpeedLine = GetForSpeedWire(firstSpeedWire, secondSpeedWire, sw.Descriptor.FirstTripWire.Direction, sw.Name, firstCounter, level, showCounter, showCaption);
            var toSpeedLine = GetForSpeedWire(secondSpeedWire, firstSpeedWire, sw.Descriptor.SecondTripWire.Direction, sw.Name, secondCounter, level, showCounter, showCaption);
            return new BaseModel[] { fromSpeedLine, toSpeedLine };
        }
    }
}

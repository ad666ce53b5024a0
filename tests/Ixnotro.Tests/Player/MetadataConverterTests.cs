using System;
using System.Runtime.InteropServices;
using Garlebex.VaCommon;
using VAnalytics.CYVIVIA.Flow.CyviviaDll;
using VAnalytics.Types;
using Xunit;

namespace Ixnotro.Tests.Player
{
    public class MetadataConverterTests
    {
        private static IntPtr Native<T>(params T[] items) where T : struct
        {
            var size = Marshal.SizeOf(typeof(T));
            var ptr = Marshal.AllocHGlobal(size * Math.Max(1, items.Length));
            for (var i = 0; i < items.Length; i++)
                Marshal.StructureToPtr(items[i], ptr + i * size, false);
            return ptr;
        }

        [Fact]
        public void EngineObjectsBecomeFrameRelativeMetadata()
        {
            var guid = Guid.NewGuid();
            var at = new cyvivia_position { point = new cyvivia_point { x = 200, y = 100 }, time = 10 };
            var trajectory = Native(new cyvivia_position { point = new cyvivia_point { x = 100, y = 50 } }, at);
            var obj = new cyvivia_object
            {
                id = new cyvivia_id { guid = guid.ToByteArray(), value = 7 },
                vehicle_type = VaVehicleType.VehTypeBus,
                position = at,
                start_position = at,
                rect = new cyvivia_rect { left = 160, top = 80, right = 240, bottom = 160 },
                trajectory = new cyvivia_trajectory { positions = trajectory, positions_count = (IntPtr)2 }
            };
            var md = new cyvivia_metadata { objects = Native(obj), objects_count = (IntPtr)1 };

            var meta = new MetadataConverter(ref md).Convert(400, 200, 10.0, DateTime.Now, new ConvertData(0.75, 0.45));

            var o = Assert.Single(meta.VaObjects);
            Assert.Equal(guid, o.Id);
            Assert.Equal(VAVehicleType.Bus, o.VaVehType);
            Assert.Equal(new VAPoint(0.5, 0.5), o.Position.Point);
            Assert.Equal((0.4, 0.6, 0.4, 0.8), (o.Rect.Left, o.Rect.Right, o.Rect.Top, o.Rect.Bottom));
            Assert.Equal(3, o.ObjectPath.Length);
            Assert.Empty(meta.VaRules);
            Assert.Empty(meta.VaEvents);
        }
    }
}

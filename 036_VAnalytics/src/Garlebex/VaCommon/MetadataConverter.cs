/*
 * Turns a native cyvivia_metadata block into a managed VAMetadata holding objects, rules and
 * events. Each native array is read with Marshal.PtrToStructure at base pointer plus index times
 * element size, and the element sizes are measured once in the static constructor. Pixel
 * coordinates are clamped to the frame and divided by its width and height, which SizeRecord
 * carries down to nested structs. Objects also get a gender derived from probability thresholds
 * and a point path that ends at their box centre. Events get a UTC time shifted back from now by
 * their age relative to the frame timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Loggers;
using UtilsCommon;
using VAnalytics.CYVIVIA.Flow.CyviviaDll;
using VAnalytics.Types;

namespace Garlebex.VaCommon {
    class MetadataConverter
    {
        /// <summary>
        /// These are marshalled byte sizes, used as pointer strides when indexing native arrays.
        /// </summary>
        static int objectSize;
        static int positionSize;
        static int ruleSize;
        static int pointSize;
        static int eventSize;

        readonly cyvivia_metadata _cyviviaMetadata;

        static MetadataConverter()
        {
            objectSize = Marshal.SizeOf(new cyvivia_object());
            positionSize = Marshal.SizeOf(new cyvivia_position());
            ruleSize = Marshal.SizeOf(new cyvivia_rule());
            pointSize = Marshal.SizeOf(new cyvivia_point());
            eventSize = Marshal.SizeOf(new cyvivia_event());
        }

        /// <summary>
        /// The stored metadata's pointers are dereferenced only inside Convert, so the native
        /// memory they point to must still be valid when Convert runs.
        /// </summary>
        public MetadataConverter(ref cyvivia_metadata cyviviaMetadata)
        {
            _cyviviaMetadata = cyviviaMetadata;
        }

        /// <summary>
        /// The width and height are the frame size in pixels that every point and rectangle is
        /// normalised against. The timestamp is the frame's own time, the reference for event ages.
        /// </summary>
        public VAMetadata Convert(int width, int height, double timestamp, DateTime fileTime, ConvertData cdat)
        {
            var objects = GetObjects(width, height, cdat);
            var rules = GetRules(width, height);
            var events = GetEvents(width, height, timestamp, fileTime);
            
            return new VAMetadata(objects, rules, events);
        }

        bool PointInRect(VARect rect, VAPoint p)
        {
            double x = rect.Left, y = rect.Top;
            double width = rect.Right - rect.Left, height = rect.Bottom - rect.Top;
            return x <= p.X && p.X < x + width && 
                y <= p.Y && p.Y < y + height;
        }

        double SqDist(VAPoint p1, VAPoint p2)
        {
            return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
        }

        /// <summary>
        /// Returns the trajectory's points with the box centre appended, so three positions yield
        /// four points. A null trajectory or null positions gives an empty array, and so does any
        /// exception, which is logged. For example, a box with left 0.2, right 0.4, top 0.5 and
        /// bottom 0.7 adds the point (0.3, 0.6).
        /// </summary>
        VAPoint[] GetTrajectory(VATrajectory traject, VARect rect)
        {
            try
            {
                IEnumerable<VAPoint> res = traject?.Positions?.Select(p => new VAPoint(p.Point.X, p.Point.Y)).StartWith(Array.Empty<VAPoint>());
                if (res != null)
                {
                    VAPoint resPoint = new VAPoint((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
                    res = res.Concat(new VAPoint[] { resPoint });
                }
                return res?.ToArray() ?? new VAPoint[0];
            }
            catch (Exception e)
            {
                e.Log();
                return new VAPoint[0];
            }
        }

        double FindDistanceToSegment(VAPoint pt, VAPoint p1, VAPoint p2, out VAPoint closest)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            if ((dx == 0) && (dy == 0))
            {
                // It's a point not a line segment.
                closest = p1;
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            // Calculate the t that minimizes the distance.
            double t = ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) / (dx * dx + dy * dy);

            // See if this represents one of the segment's
            // end points or a point in the middle.
            if (t < 0)
            {
                closest = new VAPoint(p1.X, p1.Y);
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
            }
            else if (t > 1)
            {
                closest = new VAPoint(p2.X, p2.Y);
                dx = pt.X - p2.X;
                dy = pt.Y - p2.Y;
            }
            else
            {
                closest = new VAPoint(p1.X + t * dx, p1.Y + t * dy);
                dx = pt.X - closest.X;
                dy = pt.Y - closest.Y;
            }

            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The address is the objects pointer plus objectSize * i, so i must be below
        /// objects_count.
        /// </summary>
        cyvivia_object GetObject(int i)
        {
            return (cyvivia_object)Marshal.PtrToStructure(_cyviviaMetadata.objects + objectSize * i, typeof(cyvivia_object));
        }

        cyvivia_position GetTrajectoryPosition(cyvivia_trajectory obj, int i)
        {
            return (cyvivia_position) Marshal.PtrToStructure(obj.positions + positionSize * i, typeof(cyvivia_position));
        }

        cyvivia_point GetRulePoint(cyvivia_rule obj, int i)
        {
            return (cyvivia_point)Marshal.PtrToStructure(obj.points + pointSize * i, typeof(cyvivia_point));
        }

        /// <summary>
        /// Enumerable.Range takes a count, so this reads indices 0 through points_count - 1. Each
        /// point is normalised with the rule's frame size.
        /// </summary>
        VAPoint[] GetRulePoints(SizeRecord<cyvivia_rule> rule)
        {
            var start = 0;
            var stop = (int) rule.Value.points_count;
            return Enumerable.Range(start, stop)
                .Select((int it) => GetRulePoint(rule.Value, it))
                .Select(it=> ConvertPoint(rule.GetRecordFor(it)))
                .ToArray();
        }

        cyvivia_rule GetRule(int i)
        {
            return (cyvivia_rule)Marshal.PtrToStructure(_cyviviaMetadata.rules + ruleSize * i, typeof(cyvivia_rule));
        }

        cyvivia_event GetEvent(int i)
        {
            return (cyvivia_event)Marshal.PtrToStructure(_cyviviaMetadata.events + eventSize * i, typeof(cyvivia_event));
        }

        /// <summary>
        /// Clamps each coordinate into [0, size] before dividing, so results lie in 0..1. For
        /// example, with width 1920, x = 960 gives 0.5, x = -5 gives 0 and x = 2000 gives 1. A zero
        /// size gives 0/0, which is NaN.
        /// </summary>
        VAPoint ConvertPoint(SizeRecord<cyvivia_point> point)
        {
            return new VAPoint((double)Math.Min(point.Width, Math.Max(0, point.Value.x)) / point.Width, 
                (double)Math.Min(point.Height, Math.Max(0, point.Value.y)) / point.Height);
        }

        /// <summary>
        /// The arguments go to VARect in the order left, right, top, bottom. Horizontal edges are
        /// divided by Width and vertical edges by Height.
        /// </summary>
        VARect ConvertRect(SizeRecord<cyvivia_rect> rect)
        {
            return new VARect((double)Math.Min(rect.Width, Math.Max(0, rect.Value.left)) / rect.Width,
                              (double)Math.Min(rect.Width, Math.Max(0, rect.Value.right)) / rect.Width,
                              (double)Math.Min(rect.Height, Math.Max(0, rect.Value.top)) / rect.Height,
                              (double)Math.Min(rect.Height, Math.Max(0, rect.Value.bottom)) / rect.Height);
        }

        /// <summary>
        /// The point is normalised with the same frame size, and the time is passed through
        /// unchanged.
        /// </summary>
        VAPosition ConvertPosition(SizeRecord<cyvivia_position> pos)
        {
            return new VAPosition(ConvertPoint(pos.GetRecordFor(pos.Value.point)), pos.Value.time);
        }

        VATrajectory ConvertTrajectory(SizeRecord<cyvivia_trajectory> tr)
        {
            var start = 0;
            var stop = (int)tr.Value.positions_count;            
            return new VATrajectory(Enumerable.Range(start, stop)
                    .Select((int it) => tr.GetRecordFor(GetTrajectoryPosition(tr.Value, it))).Select(ConvertPosition).ToArray());
        }

        /// <summary>
        /// Converts the trajectory and rectangle first, because GetTrajectory needs both to build
        /// the point path passed to VAObject.
        /// </summary>
        VAObject ConvertObject(SizeRecord<cyvivia_object> vaObject, ConvertData cdat)
        {
            var trajectory = ConvertTrajectory(vaObject.GetRecordFor(vaObject.Value.trajectory));
            var rect = ConvertRect(vaObject.GetRecordFor(vaObject.Value.rect));
            // This native-to-managed vehicle type table is rebuilt on each call. Native types not
            // listed fall back to Unknown, which is passed to Get as the default.
            var convVehicleType = new Dictionary<int, int>
            {
                {(int)VaVehicleType.VehTypeTricycle, (int)VAVehicleType.Tricycle},
                {(int)VaVehicleType.VehTypeBigtruck, (int)VAVehicleType.Bigtruck},
                {(int)VaVehicleType.VehTypeBus, (int)VAVehicleType.Bus},
                {(int)VaVehicleType.VehTypeSmalltruck, (int)VAVehicleType.Smalltruck},
                {(int)VaVehicleType.VehTypeTrailer, (int)VAVehicleType.Trailer},
                {(int)VaVehicleType.VehTypeVan, (int)VAVehicleType.Van}
            };

            // The female check comes first, so when both probabilities exceed their thresholds the
            // object is Female. Comparisons are strict: with ThresholdFemale 0.6, a prob1 of
            // exactly 0.6 does not count. If neither threshold is exceeded, the gender stays
            // Unknown.
            var genderType = VaGenderType.Unknown;

            if (vaObject.Value.face_gender_prob1 > cdat.ThresholdFemale)
            {
                genderType = VaGenderType.Female;
            }
            else if (vaObject.Value.face_gender_prob2 > cdat.ThresholdMale)
            {
                genderType = VaGenderType.Male;
            }

            return new VAObject(
                new Guid(vaObject.Value.id.guid), 
                vaObject.Value.id.value, 
                vaObject.Value.color_type, 
                vaObject.Value.origin, 
                (VAVehicleType)convVehicleType.Get((int)vaObject.Value.vehicle_type, (int)VAVehicleType.Unknown),
                genderType,
                vaObject.Value.face_age,
                vaObject.Value.size_type,
                ConvertPosition(vaObject.GetRecordFor(vaObject.Value.position)), 
                rect,
                ConvertPosition(vaObject.GetRecordFor(vaObject.Value.start_position)), 
                trajectory, 
                GetTrajectory(trajectory, rect),
                vaObject.Value.face_gender_prob1,
                vaObject.Value.face_gender_prob2);
        }

        /// <summary>
        /// Reads lifetime_histogram_size consecutive ints from the rule's native histogram pointer.
        /// </summary>
        int[] GetLifeTimeHistogram(cyvivia_rule rule)
        {
            var start = 0;
            var stop = (int) rule.lifetime_histogram_size;
            return Enumerable.Range(start, stop).Select((int it) => GetLifeTimeHistogramItem(rule, it)).ToArray();
        }

        int GetLifeTimeHistogramItem(cyvivia_rule rule, int i)
        {
            // 4 is the byte size of a C# int, used here as the stride.
            return (int)Marshal.PtrToStructure(rule.lifetime_histogram + 4 * i, typeof(int));
        }

        /// <summary>
        /// The counter histogram is copied with ToArray. The lifetime histogram and the points are
        /// read from native memory through the helpers above.
        /// </summary>
        VARule ConvertRules(SizeRecord<cyvivia_rule> vaRule)
        {
            return new VARule(new Guid(vaRule.Value.id.guid), vaRule.Value.name.ToString(), vaRule.Value.type, vaRule.Value.counter, vaRule.Value.incoming_count,
                              vaRule.Value.counter_histogram.ToArray(), vaRule.Value.lifetime_histogram_step, GetRulePoints(vaRule), GetLifeTimeHistogram(vaRule.Value));
        }

        /// <summary>
        /// Each native object is wrapped with the frame size so that its nested point, rectangle
        /// and positions normalise against the same frame.
        /// </summary>
        VAObject[] GetObjects(double width, double height, ConvertData cdat)
        {
            var start = 0;
            var stop = _cyviviaMetadata.objects_count.ToInt32();                        
            return Enumerable.Range(start, stop).Select((int it) => new SizeRecord<cyvivia_object>(GetObject(it), width, height)).Select(i=> ConvertObject(i, cdat)).ToArray();
        }

        VARule[] GetRules(double width, double height)
        {
            var start = 0;
            var stop = _cyviviaMetadata.rules_count.ToInt32();                       
            return Enumerable.Range(start,stop).Select((int it) => new SizeRecord<cyvivia_rule>(GetRule(it), width, height)).Select(ConvertRules).ToArray();
        }

        /// <summary>
        /// Each event's managed time is computed relative to the current UTC clock, not read from
        /// the native data.
        /// </summary>
        VAEvent[] GetEvents(double width, double height, double inFrameTimestamp, DateTime fileTime)
        {
            var start = 0;
            var stop = _cyviviaMetadata.events_count.ToInt32();             
            return Enumerable.Range(start,stop).Select((int it) => new SizeRecord<cyvivia_event>(GetEvent(it), width, height)).Select(it=>
            {
                double msgTimestamp = it.Value.timestamp;
                // A timestamp of zero or less in the event means the frame timestamp is used
                // instead.
                double calcTimestamp = msgTimestamp > 0 ? msgTimestamp : inFrameTimestamp;
                double offset = inFrameTimestamp - calcTimestamp;
                // For example, frame timestamp 100.0 and event timestamp 97.5 give an offset of
                // 2.5, so the event is dated 2.5 seconds before now. An event without its own
                // timestamp is dated now.
                DateTime timestamp = DateTime.UtcNow.AddSeconds(-offset);
                return new VAEvent(it.Value.type, it.Value.reliability, new Guid(it.Value.object_id.guid), new Guid(it.Value.rule_id.guid),
                    it.Value.description, calcTimestamp, msgTimestamp, inFrameTimestamp, timestamp, fileTime);
            }).ToArray();
        }

        /// <summary>
        /// Pairs a value with the frame width and height. GetRecordFor wraps a child value with the
        /// same size, so nested conversions never take the size as a separate argument.
        /// </summary>
        class SizeRecord<T>
        {
            public T Value { get; }
            public double Width { get; }
            public double Height { get; }

            public SizeRecord(T value, double width, double height)
            {
                Value = value;
                Width = width;
                Height = height;
            }

            public SizeRecord<K> GetRecordFor<K>(K value) => new SizeRecord<K>(value, Width, Height);
        }
    }    
}

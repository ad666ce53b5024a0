/*
 * Static helpers that map analytics metadata to the common event models. The lookups find the
 * first object whose Id equals the given id and cast one of its numeric fields to the matching
 * enum. They fall back to Unknown, 0 or null when the id is null, the object list is null or
 * nothing matches. GetObject and GetRule convert one object or rule, copying fields and replacing
 * a null point list with an empty array.
 */
using Ixnotro.Common.Models;
using System;
using System.Linq;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    internal class VAProcessor
    {
        public static OriginsSubModels GetVehicleType(VAMetadata m, Guid?id)
        {
            if (!id.HasValue) return OriginsSubModels.Unknown;

            var origType = m.VaObjects?.FirstOrDefault(o => o.Id == id)?.VaVehType;
            // The value is widened to int? before the enum cast, so a matched object yields its
            // cast value even when that value is not a defined enum member.
            var origType2 = origType.HasValue ? (int?)origType : null;
            return origType2.HasValue ? (OriginsSubModels)origType2 : OriginsSubModels.Unknown;
        }

        public static GenderModels GetGenderType(VAMetadata m, Guid?id)
        {
            if (!id.HasValue) return GenderModels.Unknown;

            var origType = m.VaObjects?.FirstOrDefault(o => o.Id == id)?.VaGenderType;
            var origType2 = origType.HasValue ? (int?)origType : null;
            return origType2.HasValue ? (GenderModels)origType2 : GenderModels.Unknown;
        }

        public static int GetGenderAge(VAMetadata m, Guid?id)
        {
            if (!id.HasValue) return 0;

            // Gives 0 both when nothing matches and when the matched object's FaceAge is 0.
            return m.VaObjects?.FirstOrDefault(o => o.Id == id)?.FaceAge ?? 0;
        }

        public static OriginsModels GetOrigin(VAMetadata m, Guid?id)
        {
            if (!id.HasValue) return OriginsModels.Unknown;

            var origType = m.VaObjects?.FirstOrDefault(o => o.Id == id)?.VaOrigin;
            var origType2 = origType.HasValue ? (int?)origType : null;
            return origType2.HasValue ? (OriginsModels)origType2 : OriginsModels.Unknown;
        }

        public static int? GetNumber(VAMetadata m, Guid?id)
        {
            if (!id.HasValue) return null;

            // Null means no match, which stays distinct from an object numbered 0.
            return m.VaObjects?.FirstOrDefault(o => o.Id == id)?.Num;
        }

        public static ObjectModel GetObject(VAObject o)
        {
            var md = new ObjectModel
            {
                Id = o.Id,
                Num = o.Num,
                Origin = (OriginsModels)o.VaOrigin,
                SubOrigin = (OriginsSubModels)o.VaVehType,
                Gender = (GenderModels)o.VaGenderType,
                Age = o.FaceAge
            };

            md.ObjectPath = o.ObjectPath?.Select(it => new PointModel(it.X, it.Y)).ToArray();
            // An empty array lets callers enumerate ObjectPath without a null check.
            if (md.ObjectPath == null) md.ObjectPath = Enumerable.Empty<PointModel>().ToArray();
            md.Position = new PointModel(o.Position.Point.X, o.Position.Point.Y);
            md.Start = new PointModel(o.Start.Point.X, o.Start.Point.Y);
            md.Rect = new RectModel
            {
                Left = o.Rect.Left,
                Top = o.Rect.Top,
                Right = o.Rect.Right,
                Bottom = o.Rect.Bottom
            };
            md.Probe1 = o.Probe1;
            md.Probe2 = o.Probe2;
            return md;
        }

        public static RuleModel GetRule(VARule r)
        {
            var md = new RuleModel
            {
                Counter = r.Counter,
                RuleType = (RuleTypesModels)r.RuleType,

                Id = r.Id,
                Name = r.Name,
            };

            md.Points = r.Points?.Select(it => new PointModel(it.X, it.Y)).ToArray();
            // As with ObjectPath, a null point list becomes an empty array rather than null.
            if (md.Points == null) md.Points = Enumerable.Empty<PointModel>().ToArray();

            return md;
        }
    }
}

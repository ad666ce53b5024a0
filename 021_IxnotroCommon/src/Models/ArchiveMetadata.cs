/*
 * Turns per-timestamp analytics output and per-timestamp rule settings into one serializable
 * archive record. ArchiveMetadataFactory.Create groups detected objects by Id across all
 * timestamps. Each object gets an appear time, a disappear time and a timeline that keeps only
 * entries whose rectangle changed. Each enabled rule setting expands into one ArchiveRule per
 * tripwire, per region and per speed-wire tripwire, valid until the next setting's timestamp.
 * Coordinates are rounded to three decimals before storage, so the exact-equality IsSame checks
 * treat values that differ only past the third decimal as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Models;
using UtilsCommon;
using UtilsDisposables;
using UtilsXml;
using VAnalytics.Types;

namespace Ixnotro.Common.Models
{
    [Serializable]
    public class ArchiveMetadata
    {
        public DateTime StartTime { get; set; }
        public ArchiveObject[] Objects { get; set; }
        public ArchiveRule[] Rules { get; set; }

        public static class ArchiveMetadataFactory
        {
            /// <summary>
            /// Rounding makes near-equal edges identical: 0.12341 and 0.12349 both become 0.123, so
            /// IsSame later sees one unchanged rectangle.
            /// </summary>
            private static ArchiveRect Convert(VARect rct)
            {
                return new ArchiveRect()
                {
                    Left = Math.Round(rct.Left, 3),
                    Bottom = Math.Round(rct.Bottom, 3),
                    Right = Math.Round(rct.Right, 3),
                    Top = Math.Round(rct.Top, 3),
                };
            }

            /// <summary>
            /// Each point's X goes to Left and its Y to Top, rounded the same way; isPath is stored
            /// as given.
            /// </summary>
            private static ArchiveRegion ConvertRegion(PointModel[] points, bool isPath)
            {
                return new ArchiveRegion()
                {
                    IsPath = isPath,
                    Points = points.Select(p =>
                    {
                        var x = Math.Round(p.X, 3);
                        var y = Math.Round(p.Y, 3);
                        return new ArchivePoint() { Left = x, Top = y };
                    }).ToArray(),
                };
            }

            /// <summary>
            /// Dictionary keys are timestamps, and both objects and rule windows follow the
            /// dictionaries' enumeration order, not a sort.
            /// </summary>
            public static ArchiveMetadata Create(DateTime startTime, IReadOnlyDictionary<double, VAMetadata> meta, IReadOnlyDictionary<double, AnalyticsModel> rules)
            {
                // Timestamps whose VaObjects is null or empty are dropped, because a null Length
                // makes the comparison false. The rest are flattened into (timestamp, object)
                // pairs and grouped by object Id.
                var objects = meta
                    .Select(i => new { i.Key, i.Value.VaObjects })
                    .Where(i => i.VaObjects?.Length > 0)
                    .Select(i => i.VaObjects.Select(o => new { timestamp = i.Key, obj = o }))
                    .SelectMany(i => i)
                    .GroupBy(i => i.obj.Id, (o, e) => e.ToArray())
                    .Select(i =>
                    {
                        var fst = i.FirstOrDefault();
                        // Appear and Disappear are the timestamps of the group's first and last
                        // sightings in enumeration order.
                        var app = fst.timestamp;
                        var dis = i.LastOrDefault().timestamp;
                        var tl = i.Select(it => new TimingRect()
                        {
                            Name = it.obj.VaOrigin.ToString(),
                            Rect = Convert(it.obj.Rect),
                            FromStart = it.timestamp
                        }, e => Loggers.LoggerEx.Log(e)).ToArray();

                        // Prefixing a zero rectangle lets each entry be zipped with its
                        // predecessor. Rectangles A, A, B give the pairs (A, zero), (A, A), (B,
                        // A), so only A and B are kept. A first rectangle that is all zeros
                        // matches the prefix and is dropped.
                        var ofs = tl.StartWith(new TimingRect()
                        {
                            FromStart = 0,
                            Rect = new ArchiveRect(),
                        });
                        var trimmed = tl.Zip(ofs, (next, prev) => new { next, prev })
                            .Aggregate(new List<TimingRect>(), (a, val) =>
                            {
                                if (!val.prev.Rect.IsSame(val.next.Rect))
                                    a.Add(val.next);
                                return a;
                            }).ToArray();

                        // Num and HashId come from the group's first sighting.
                        return new ArchiveObject()
                        {
                            Num = fst.obj.Num,
                            HashId = fst.obj.Id.GetHashCode(),
                            Appear = app,
                            Disappear = dis,
                            ObjectsTimeline = trimmed,
                        };
                    }, e => Loggers.LoggerEx.Log(e))
                    .ToArray();

                // Stays empty when there are no rule settings. Without the Count check, EndWith
                // would append a default pair whose null Value fails at the Enabled test.
                var rl = new ArchiveRule[] { };
                if (rules.Count > 0)
                {
                    var last = rules.LastOrDefault();
                    // Each setting is paired with the key of the one after it, and the last with
                    // Double.MaxValue. Keys 0, 5 and 12 give the windows 0–5, 5–12 and
                    // 12–MaxValue. Disabled settings are filtered after pairing, so they still
                    // close the previous window.
                    var rulesTimings = rules
                        .Zip(rules.Skip(1), (c, n) => new { c.Key, c.Value, nk = n.Key })
                        .EndWith(new { last.Key, last.Value, nk = Double.MaxValue }) //also for last
                        .Where(i => i.Value.Enabled) //take only enabled at the moment
                        .Select(i =>
                        {
                            // Tripwires become path regions and rule regions become closed ones.
                            // Each speed wire yields two path entries, one per tripwire, both
                            // under the speed wire's name.
                            return i.Value.TripWires.Select(it => new { points = it.Points, isPath = true, it.Name })
                                .Concat(i.Value.RuleRegions.Select(it => new { points = it.Points, isPath = false, it.Name }))
                                .Concat(i.Value.SpeedWires.Select(it => new[]
                                {
                                    new { points = it.Descriptor.FirstTripWire.Points, isPath = true, it.Name },
                                    new { points = it.Descriptor.SecondTripWire.Points, isPath = true, it.Name },
                                }).SelectMany(a => a))
                                .Select(t =>
                                {
                                    var tl = new TimingRegion()
                                    {
                                        FromStart = i.Key,
                                        Region = ConvertRegion(t.points, t.isPath),
                                    };
                                    return new ArchiveRule()
                                    {
                                        Name = t.Name,
                                        Appear = i.Key,
                                        Disappear = i.nk,
                                        RuleTimeline = tl,
                                    };
                                }, e => Loggers.LoggerEx.Log(e));
                        }, e => Loggers.LoggerEx.Log(e))
                        .SelectMany(i => i);
                    rl = rulesTimings.ToArray();
                }

                return new ArchiveMetadata()
                {
                    StartTime = startTime,
                    Objects = objects,
                    Rules = rl,
                };
            }
        }
    }

    [Serializable]
    public class ArchiveObject
    {
        /// <summary>
        /// Timestamps of the first and last sighting, taken from the metadata dictionary keys.
        /// </summary>
        public double Appear { get; set; }
        public double Disappear { get; set; }
        public int HashId { get; set; }
        public int Num { get; set; }
        public TimingRect[] ObjectsTimeline { get; set; }
    }

    [Serializable]
    public class ArchiveRule
    {
        public string Name { get; set; }
        public double Appear { get; set; }
        /// <summary>
        /// Key of the next rule setting, or Double.MaxValue for the last one.
        /// </summary>
        public double Disappear { get; set; }
        public TimingRegion RuleTimeline { get; set; }
    }

    [Serializable]
    public class TimingRect
    {
        public string Name { get; set; }
        /// <summary>
        /// Timestamp key of the sighting this rectangle came from.
        /// </summary>
        public double FromStart { get; set; }
        public ArchiveRect Rect { get; set; }
    }

    [Serializable]
    public class ArchiveRect
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        /// <summary>
        /// Midpoint of the horizontal edges, e.g. Left 2 and Right 6 give 4.
        /// </summary>
        public double MidX => ((Right + Left) / 2);
        public double MidY => ((Top + Bottom) / 2);

        /// <summary>
        /// Exact comparison of all four edges; Create uses it to drop timeline entries that repeat
        /// the previous rectangle.
        /// </summary>
        public bool IsSame(ArchiveRect o)
        {
            return Left == o.Left && Right == o.Right && Top == o.Top && Bottom == o.Bottom;
        }
    }

    [Serializable]
    public class TimingRegion
    {
        /// <summary>
        /// Timestamp key of the rule setting this region belongs to.
        /// </summary>
        public double FromStart { get; set; }
        public ArchiveRegion Region { get; set; }
    }

    [Serializable]
    public class ArchiveRegion
    {
        public ArchivePoint[] Points { get; set; }
        public bool IsPath { get; set; }

        /// <summary>
        /// Compares the point arrays through ArrayEquals, with ArchivePoint.IsSame as the element
        /// test.
        /// </summary>
        public bool IsSame(ArchiveRegion o)
        {
            return Points.ArrayEquals(o.Points, (p1, p2) => p1.IsSame(p2));
        }
    }

    [Serializable]
    public class ArchivePoint
    {
        public double Left { get; set; }
        public double Top { get; set; }

        public bool IsSame(ArchivePoint o)
        {
            return Left == o.Left && Top == o.Top;
        }
    }
}

/*
 * Heatmap settings in two forms: a mutable, partial HeatmapConfig with setters for the stored
 * config, and an immutable HeatmapConfigModel for callers. The statistics manager builds a
 * HeatmapConfig for its defaults and a HeatmapConfigModel when the reset interval and cell counts
 * change.
 */
using System;

namespace Ixnotro.Storage.Configs
{
    public partial class HeatmapConfig
    {
        public int XCells { get; set; }
        public int YCells { get; set; }
        public int ResetInterval { get; set; }
        public bool SaveHeatmap { get; set; }
        public int SaveHeatmapFileIntervalHours { get; set; }
        public bool TransparentHeatmapImage { get; set; }
    }

    /// <summary>
    /// Immutable heatmap settings. The values are set only in the constructor.
    /// </summary>
    public class HeatmapConfigModel
    {
        public int ResetInterval { get; }
        public int XCells { get; }
        public int YCells { get; }
        public bool SaveHeatmap { get; }
        public int SaveHeatmapFileIntervalHours { get; }
        public bool TransparentHeatmapImage { get; }
        
        /// <summary>
        /// The argument order is reset interval, the X and Y cell counts, the save flag, the save
        /// interval in hours and the transparency flag. SetHeatmapData passes them in this order.
        /// </summary>
        public HeatmapConfigModel(int resetInterval, int xCells, int yCells, bool saveHeatmap, int saveHeatmapFileIntervalHours, bool transparentHeatmapImage)
        {
            ResetInterval = resetInterval;
            XCells = xCells;
            YCells = yCells;
            SaveHeatmap = saveHeatmap;
            SaveHeatmapFileIntervalHours = saveHeatmapFileIntervalHours;
            TransparentHeatmapImage = transparentHeatmapImage;
        }

        public static bool operator == (HeatmapConfigModel m1, HeatmapConfigModel m2)
        {
            return Equals(m1, m2);
        }
        
        public static bool operator != (HeatmapConfigModel m1, HeatmapConfigModel m2)
        {
            return !Equals(m1, m2);
        }
        
        public override bool Equals(object obj)
        {
            return obj is HeatmapConfigModel && Equals(this, (HeatmapConfigModel)obj);
        }
        /// <summary>
        /// Hashes the same five fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(SaveHeatmap, XCells, YCells, SaveHeatmapFileIntervalHours, TransparentHeatmapImage).GetHashCode();
        }
        
        /// <summary>
        /// Compares the save flag, both cell counts, the save interval and the transparency flag.
        /// The same reference, or two nulls, is equal and a single null is unequal.
        /// </summary>
        private static bool Equals(HeatmapConfigModel m1, HeatmapConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            if (ReferenceEquals(m1, null))
                return false;

            if (ReferenceEquals(m2, null))
                return false;

            return m1.SaveHeatmap == m2.SaveHeatmap &&
                   m1.XCells == m2.XCells &&
                   m1.YCells == m2.YCells &&
                   m1.SaveHeatmapFileIntervalHours == m2.SaveHeatmapFileIntervalHours &&
                   m1.TransparentHeatmapImage == m2.TransparentHeatmapImage;
        }
    }
}

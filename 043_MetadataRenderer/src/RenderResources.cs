using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using MetadataRenderer.Models;

namespace MetadataRenderer
{
    /// <summary>
    /// Colours of the overlay levels.
    /// </summary>
    internal static class LevelColors
    {
        public static Color Get(RenderLevels level)
        {
            switch (level)
            {
                case RenderLevels.Warning: return Colors.Yellow;
                case RenderLevels.Alarm: return Colors.Red;
                case RenderLevels.Snapshot: return Colors.DeepSkyBlue;
                default: return Colors.LimeGreen;
            }
        }
    }

    /// <summary>
    /// Fills per type and level, made once and frozen. Zones get a translucent fill, arrows and
    /// texts a solid one, frames, trajectories and dashed lines none.
    /// </summary>
    internal class BrushesResource
    {
        private readonly Dictionary<(RenderTypes, RenderLevels), Brush> _cache = new Dictionary<(RenderTypes, RenderLevels), Brush>();

        public Brush GetFor(RenderTypes type, RenderLevels level)
        {
            if (_cache.TryGetValue((type, level), out var brush))
                return brush;
            var color = LevelColors.Get(level);
            switch (type)
            {
                case RenderTypes.RuleZone:
                    brush = new SolidColorBrush(Color.FromArgb(60, color.R, color.G, color.B));
                    break;
                case RenderTypes.RuleLine:
                case RenderTypes.Text:
                    brush = new SolidColorBrush(color);
                    break;
                default:
                    brush = Brushes.Transparent;
                    break;
            }
            brush.Freeze();
            _cache[(type, level)] = brush;
            return brush;
        }
    }

    /// <summary>
    /// Outlines per type and level, made once and frozen.
    /// </summary>
    internal class PensResources
    {
        private readonly Dictionary<(RenderTypes, RenderLevels), Pen> _cache = new Dictionary<(RenderTypes, RenderLevels), Pen>();

        public Pen GetFor(RenderTypes type, RenderLevels level)
        {
            if (_cache.TryGetValue((type, level), out var pen))
                return pen;
            pen = new Pen(new SolidColorBrush(LevelColors.Get(level)), type == RenderTypes.ObjectTrajectory ? 1.5 : 2);
            if (type == RenderTypes.RuleDushLine)
                pen.DashStyle = DashStyles.Dash;
            pen.Freeze();
            _cache[(type, level)] = pen;
            return pen;
        }
    }

    /// <summary>
    /// Glyph index of a character and its advance at 10 em units.
    /// </summary>
    internal class CharInfo
    {
        public ushort GlyphIndex { get; }
        public double Width { get; }

        public CharInfo(ushort glyphIndex, double width)
        {
            GlyphIndex = glyphIndex;
            Width = width;
        }
    }

    /// <summary>
    /// The system message font as a glyph typeface. A character the font lacks gets glyph 0.
    /// </summary>
    internal class FontResources
    {
        private const double EmSize = 10;
        private readonly Dictionary<char, CharInfo> _cache = new Dictionary<char, CharInfo>();

        public GlyphTypeface Gtface { get; }

        public FontResources()
        {
            new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal)
                .TryGetGlyphTypeface(out var gtface);
            Gtface = gtface;
        }

        public CharInfo Get(char c)
        {
            if (_cache.TryGetValue(c, out var info))
                return info;
            Gtface.CharacterToGlyphMap.TryGetValue(c, out var index);
            info = new CharInfo(index, Gtface.AdvanceWidths[index] * EmSize);
            _cache[c] = info;
            return info;
        }
    }
}

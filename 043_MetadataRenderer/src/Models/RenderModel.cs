using System.Linq;
using Ixnotro.Common.Models;

namespace MetadataRenderer.Models
{
    /// <summary>
    /// Severity of an overlay item; it picks the colour of its pen, fill and text.
    /// </summary>
    public enum RenderLevels
    {
        Info,
        Warning,
        Alarm,
        Snapshot
    }

    /// <summary>
    /// Kind of an overlay item; it picks the pen style and whether a fill is drawn.
    /// </summary>
    public enum RenderTypes
    {
        ObjectFrame,
        ObjectTrajectory,
        RuleZone,
        RuleLine,
        RuleDushLine,
        Text
    }

    /// <summary>
    /// A point in frame fractions (0..1).
    /// </summary>
    public struct Position
    {
        public double X { get; }
        public double Y { get; }

        public Position(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// A size in frame fractions (0..1).
    /// </summary>
    public struct Dimension
    {
        public double Width { get; }
        public double Height { get; }

        public Dimension(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }

    public class BaseModel
    {
        public string Caption { get; }
        public RenderLevels RenderLevel { get; }
        public RenderTypes RenderType { get; }

        public BaseModel(string caption, RenderLevels renderLevel, RenderTypes renderType)
        {
            Caption = caption;
            RenderLevel = renderLevel;
            RenderType = renderType;
        }
    }

    public class RendererLineModel : BaseModel
    {
        public Position P0 { get; }
        public Position P1 { get; }

        public RendererLineModel(string Caption, RenderLevels RenderLevel, RenderTypes RenderType, Position p0, Position p1) : base(Caption, RenderLevel, RenderType)
        {
            P0 = p0;
            P1 = p1;
        }
    }

    /// <summary>
    /// A zone or a trajectory: Start, then the Segments points in order.
    /// </summary>
    public class RendererPathModel : BaseModel
    {
        public Position Start { get; }
        public Position[] Segments { get; }

        public RendererPathModel(string caption, RenderLevels renderLevel, RenderTypes renderType, Position start, Position[] segments, bool isClosed) : base(caption, renderLevel, renderType)
        {
            Start = start;
            Segments = segments;
        }
    }

    /// <summary>
    /// A box: its top-left corner P0 and its Size.
    /// </summary>
    public class RendererRectModel : BaseModel
    {
        public Position P0 { get; }
        public Dimension Size { get; }

        public RendererRectModel(string caption, RenderLevels renderLevel, RenderTypes renderType, Position p0, Dimension size) : base(caption, renderLevel, renderType)
        {
            P0 = p0;
            Size = size;
        }
    }

    public class RendererTextModel : BaseModel
    {
        public RendererTextModel(string caption, RenderLevels renderLevel, RenderTypes renderType) : base(caption, renderLevel, renderType)
        {
        }
    }

    /// <summary>
    /// Everything drawn over one frame. Regions are rule zones, PolyLines are object trajectories.
    /// </summary>
    public class RenderModel
    {
        public PresetTypes? PresetType { get; }
        public RendererPathModel[] Regions { get; }
        public RendererLineModel[] Lines { get; }
        public RendererSpeedModel[] Speeds { get; }
        public RendererPathModel[] PolyLines { get; }
        public RendererRectModel[] Rectangles { get; }
        public RendererTextModel[] Texts { get; }

        public RenderModel(PresetTypes? presetType, RendererPathModel[] regions, RendererLineModel[] lines, RendererSpeedModel[] speeds, RendererPathModel[] polyLines, RendererRectModel[] rectangles, RendererTextModel[] texts)
        {
            PresetType = presetType;
            Regions = regions;
            Lines = lines;
            Speeds = speeds;
            PolyLines = polyLines;
            Rectangles = rectangles;
            Texts = texts;
        }

        /// <summary>
        /// The items are immutable, so new arrays of the same items make an independent copy.
        /// </summary>
        public RenderModel Clone()
        {
            return new RenderModel(PresetType, Regions?.ToArray(), Lines?.ToArray(), Speeds?.Select(i => i.Clone()).ToArray(), PolyLines?.ToArray(), Rectangles?.ToArray(), Texts?.ToArray());
        }
    }
}

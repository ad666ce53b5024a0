/*
 * Holds two line segments, each given by two positions, and two direction flags, on top of the
 * caption, level and type that the base model keeps. All values are set once in the constructor.
 */
namespace MetadataRenderer.Models
{
    public class RendererSpeedModel : BaseModel
    {
        public Position PFrom0 { get; }
        public Position PFrom1 { get; }
        public Position PTo0 { get; }
        public Position PTo1 { get; }
        public bool HasLeftDirection { get; }
        public bool HasRightDirection { get; }

        public RendererSpeedModel(string caption, RenderLevels renderLevel, RenderTypes renderType, Position pFrom0, Position pFrom1, Position pTo0, Position pTo1, bool hasLeftDirection, bool hasRightDirection) : base(caption, renderLevel, renderType)
        {
            PFrom0 = pFrom0;
            PFrom1 = pFrom1;
            PTo0 = pTo0;
            PTo1 = pTo1;
            HasLeftDirection = hasLeftDirection;
            HasRightDirection = hasRightDirection;
        }

        /// <summary>
        /// Returns a new instance built through the same constructor from the current property
        /// values.
        /// </summary>
        public RendererSpeedModel Clone()
        {
            return new RendererSpeedModel(Caption, RenderLevel, RenderType, PFrom0, PFrom1, PTo0, PTo1, HasLeftDirection, HasRightDirection);
        }
    }
}

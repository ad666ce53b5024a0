/*
 * Immutable holder of an original width and height and a display width and height, stored as
 * integers, with no scaling computed here.
 */
namespace Ixnotro.Common.Ui.Control.ArchivePlayer
{
    public class ScaleModel
    {
        /// <summary>
        /// Values are stored exactly as passed; negative or zero sizes are not rejected.
        /// </summary>
        public ScaleModel(int originWidth, int originHeight, int displayWidth, int displayHeight)
        {
            OriginWidth = originWidth;
            OriginHeight = originHeight;
            DisplayWidth = displayWidth;
            DisplayHeight = displayHeight;
        }

        public int OriginWidth { get; }

        public int OriginHeight { get; }

        public int DisplayWidth { get; }

        public int DisplayHeight { get; }
    }
}

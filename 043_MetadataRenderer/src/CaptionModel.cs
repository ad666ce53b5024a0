/*
 * Holds caption text and the center point it is placed at, all fixed at construction and read-only
 * afterwards.
 */
namespace MetadataRenderer
{
    class CaptionModel
    {
        public string Caption { get; }
        public double CenterX { get; }
        public double CenterY { get; }

        public CaptionModel(string caption, double centerX, double centerY)
        {
            this.Caption = caption;
            this.CenterX = centerX;
            this.CenterY = centerY;
        }
    }
}

namespace DravoDor.PanelVideoChannels.Models
{
    /// <summary>
    /// Модель для размещения видеопанели
    /// </summary>
    public class PlaceModel
    {
        /// <summary>
        /// Xl
        /// </summary>
        public int PosX { get; }

        /// <summary>
        /// Y
        /// </summary>
        public int PosY { get; }

        /// <summary>
        /// Width
        /// </summary>
        public int Width { get; }

        /// <summary>
        /// Height
        /// </summary>
        public int Height { get; }

        #region Constructor (public)

        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="posX">Xl</param>
        /// <param name="posY">Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public PlaceModel(int posX, int posY, int width, int height)
        {
            // Position and size are in grid cells; nothing here checks for negative or zero
            // values.
            PosX = posX;
            PosY = posY;
            Width = width;
            // With a width and height of 2, the panel covers a 2x2 block of cells starting at
            // (PosX, PosY).
            Height = height;
        }


        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="posX">Xl</param>
        /// <param name="posY">Y</param>
        public PlaceModel(int posX, int posY) : this(posX, posY, 1, 1)
        {
        }

        #endregion
    }
}

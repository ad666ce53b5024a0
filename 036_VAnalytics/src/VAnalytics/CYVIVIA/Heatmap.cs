/*
 * Holds the grid size for a heatmap as two settable cell counts.
 */
namespace VAnalytics.CYVIVIA
{
    public class Heatmap
    {
        /// <summary>
        /// Defaults give a 32 by 24 grid, and the setters store any value without checks.
        /// </summary>
        private int _xCells = 32,
                    _yCells = 24;
        public int xCells
        {
            set
            {
                _xCells = value;
            }
            get
            {
                return _xCells;
            }
        }
        public int yCells
        {
            set
            {
                _yCells = value;
            }
            get
            {
                return _yCells;
            }
        }
    }
}

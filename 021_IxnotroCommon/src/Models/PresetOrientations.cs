using System;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Orientations presets
    /// </summary>
    [Serializable]
    public enum PresetOrientations
    {
        /// <summary>
        /// Numeric values may be persisted; keep them stable.
        /// </summary>
        Overhead = 0,
        Tiled = 1,
        Unlnown = 2,

        // Names the preset tables use.
        TopdownOnly = Overhead,
        NotDirected = Tiled,
        NotSpecified = Unlnown
    }
}

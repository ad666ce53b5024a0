using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Ixnotro.Common.Utils
{
    /// <summary>
    /// Frame heights and display names of the reduced-resolution steps. None keeps the source size
    /// (height 0 means no reduction); HighResolution stands for the largest size the source offers.
    /// </summary>
    public static class ResolutionNameUtil
    {
        public static int GetSize(this Resolutions res)
        {
            switch (res)
            {
                case Resolutions.p144: return 144;
                case Resolutions.p240: return 240;
                case Resolutions.p360: return 360;
                case Resolutions.p480: return 480;
                case Resolutions.p720: return 720;
                case Resolutions.p1080: return 1080;
                case Resolutions.p1440: return 1440;
                case Resolutions.HighResolution: return int.MaxValue;
                default: return 0;
            }
        }

        /// <summary>
        /// "720p" for a step, the given origin name for None.
        /// </summary>
        public static string GetName(Resolutions res, string originName)
        {
            if (res == Resolutions.None) return originName;
            if (res == Resolutions.HighResolution) return res.ToString();
            return GetSize(res) + "p";
        }

        /// <summary>
        /// Step the player decodes at: HighResolution becomes 720p, the default step of the
        /// resolution dialog; every other step is kept.
        /// </summary>
        public static Resolutions GetResolution(Resolutions res, PresetTypes presetType) =>
            res == Resolutions.HighResolution ? Resolutions.p720 : res;
    }
}

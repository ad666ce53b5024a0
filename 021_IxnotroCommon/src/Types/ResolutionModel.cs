using System;

namespace Ixnotro.Common.Types
{
    /// <summary>
    /// Resolution requested for a channel: an exact frame size (web cameras) or a reduced-resolution
    /// step (network cameras).
    /// </summary>
    public interface IResolutionModel
    {
    }

    /// <summary>
    /// Exact frame size; stored in the web camera playback config.
    /// </summary>
    [Serializable]
    public class ResolutionModel : IResolutionModel
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public ResolutionModel()
        {
        }

        public ResolutionModel(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// Reduced-resolution step of a network camera.
    /// </summary>
    [Serializable]
    public class CommonResolutionModel : IResolutionModel
    {
        public Resolutions Resolution { get; }

        public CommonResolutionModel(Resolutions resolution)
        {
            Resolution = resolution;
        }
    }
}

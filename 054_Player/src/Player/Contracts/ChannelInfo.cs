/*
 * Serializable channel description made of a name, stream type and format, a hardware flag, frames
 * to skip, a disable flag and a resolution. The resolution is polymorphic: it is given either as a
 * preset value or as an explicit width and height, and each variant builds its own resolution
 * model on request.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Configs;
using System;
using System.Runtime.Serialization;

namespace Player.Contracts
{
    [Serializable]
    public class ChannelInfoModel
    {
        public ChannelInfoModel() { }
        /// <summary>
        /// Parameter order differs from property order, because the resolution comes second, right
        /// after the name.
        /// </summary>
        public ChannelInfoModel(string name, ResolutionInfo resol, StreamTypes streamType, StreamFormates streamFormat, bool isHardware, int framesToSkip, bool disable)
        {
            Name = name;
            StreamType = streamType;
            StreamFormat = streamFormat;
            IsHardWare = isHardware;
            Resolution = resol;
            FramesToSkip = framesToSkip;
            Disable = disable;
        }
        public bool Disable { get; set; }
        public string Name { get; set; }
        public ResolutionInfo Resolution { get; set; }
        public StreamTypes StreamType { get; set; }
        public StreamFormates StreamFormat { get; set; }
        public bool IsHardWare { get; set; }
        public int FramesToSkip { get; set; }
    }

    /// <summary>
    /// The KnownType attributes let the data contract serializer accept both concrete subclasses
    /// wherever a ResolutionInfo is declared.
    /// </summary>
    [DataContract()]
    [KnownType(typeof(CommonResolutionInfo))]
    [KnownType(typeof(WebResolutionInfo))]
    [Serializable]
    public abstract class ResolutionInfo
    {
        public abstract IResolutionModel GetResolutionModel();
    }

    [Serializable]
    public class CommonResolutionInfo : ResolutionInfo
    {
        public Resolutions Resolution { get; set; }
        public override IResolutionModel GetResolutionModel()
        {
            return new CommonResolutionModel(Resolution);
        }
    }
    [Serializable]
    public class WebResolutionInfo : ResolutionInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Width and height pass through unchecked, so zero or negative values reach
        /// ResolutionModel as given.
        /// </summary>
        public override IResolutionModel GetResolutionModel()
        {
            return new ResolutionModel(Width, Height);
        }
    }
}

/*
 * Immutable bundle of one channel's playback settings. The playback view models' GetModel methods
 * build it from a caller-supplied name and resolution plus their own stream, hardware, skip and
 * disable values.
 */
using Ixnotro.Common.Types;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.Models;

internal class ResultModel(
    string name,
    StreamTypes streamType,
    ResolutionResult resol,
    StreamFormates streamFormat,
    bool isHardWare,
    int framesToSkip,
    bool disable)
{
    public ResolutionResult Resolution { get; } = resol;
    public string Name { get; } = name;
    public StreamTypes StreamType { get; } = streamType;
    public StreamFormates StreamFormat { get; } = streamFormat;
    public bool IsHardWare { get; } = isHardWare;
    public int FramesToSkip { get; } = framesToSkip;
    public bool Disable { get; } = disable;
}

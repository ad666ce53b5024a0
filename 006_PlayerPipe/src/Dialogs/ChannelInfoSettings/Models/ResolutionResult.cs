/*
 * Resolution choices share one base type, and each subclass carries a value. Consumers tell a
 * single webcam Resolution from a Resolutions value by the runtime type.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.DevicesManagement;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.Models;

internal class ResolutionResult;

internal class WebCamResolutionResult(Resolution resolution) : ResolutionResult
{
    public Resolution Resolution { get; } = resolution;
}

internal class CommonCamResolutionResult(Resolutions resolution) : ResolutionResult
{
    public Resolutions Resolution { get; } = resolution;
}

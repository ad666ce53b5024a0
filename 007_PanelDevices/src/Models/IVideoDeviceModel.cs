/*
 * Exposes a device's camera type and a property value, as text, looked up by name.
 */
using Ixnotro.Common.Types;

namespace PanelDevices.Models
{
    public interface IVideoDeviceModel
    {
        CameraTypes CameraType { get; }
        string GetPropertyString(string propName);
    }
}

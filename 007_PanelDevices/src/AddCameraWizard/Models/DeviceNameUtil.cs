using System;
using System.Linq;
using System.Windows;

namespace PanelDevices.AddCameraWizard.Models
{
    internal static class DeviceNameUtil
    {
        /// <summary>
        /// A non-blank name is returned unchanged; otherwise the name is built from the resource
        /// text and the last host label.
        /// </summary>
        public static string GetDeviceName(string name, string uri)
        {
            var url = new Uri(uri).Host.Split('.').LastOrDefault();

            if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }

            // If the "ManualDevice" resource isn't found, the interpolation leaves that part
            // empty, giving " local".
            return $"{Application.Current.TryFindResource("ManualDevice")} {url}";
        }
    }
}

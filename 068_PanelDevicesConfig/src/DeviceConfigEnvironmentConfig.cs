/*
 * Supplies the directory and UI file name for the device panel configs, placed as a subfolder of
 * the shared UI config base directory.
 */
using System.IO;
using Ixnotro.Common.Ui.Configs;

namespace PanelDevices.Config
{
    public static class DeviceConfigEnvironmentConfig
    {
        private static string DeviceConfigDirName => "ManualDeviceConfig"; 
        public static string UiConfigName => "DevicePanelUiConfig.xaml";

        public static string DiscoveredConfigDir =>
            Path.Combine(EnvironmentUiConfig.UiBaseConfigDir, DeviceConfigDirName);
    }
}

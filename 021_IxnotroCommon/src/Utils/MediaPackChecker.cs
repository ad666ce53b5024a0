/*
 * Reports whether the WindowsMediaVersion key exists under HKLM; its values are not read.
 */
using Microsoft.Win32;

namespace Ixnotro.Common.Utils
{
    public static class MediaPackChecker
    {
        public static bool IsOn()
        {
            return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\WindowsFeatures\WindowsMediaVersion") != null;
        }
    }
}

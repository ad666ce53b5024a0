using System;
using System.Reflection;

namespace Ixnotro.Common.Types
{
    public class VersionPlatform
    {
        public static VersionPlatform GetVersion()
        {
            Platform platform = Platform.x86;

#if x64
            platform = Platform.x64;
#endif
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            return new VersionPlatform(OsType.Windows, platform, version);
        }
        public Version Version { get; }
        public OsType Os { get; }
        public Platform Platform { get; }

        public VersionPlatform(OsType os, Platform platform, Version version)
        {
            Os = os;
            Platform = platform;
            Version = version;
        }
    }
}

/*
 * Extension methods that turn LocationInit and SyncChannels values into the request models sent to
 * the server.
 */
using System;
using System.Linq;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Models
{
    public static class LocationInitEx
    {
        public static RequestLocationInit Convert(this LocationInit self)
        {
            // The time zones come from the local machine, not from self: the Windows standard
            // name, plus its IANA form from TimeZoneConverter with territory "001". ver keeps
            // three version components, e.g. 2.5.1.
            return new RequestLocationInit()
            {
                name = self.Name,
                timezone = TimeZoneInfo.Local.StandardName,
                posix_timezone = TimeZoneConverter.TZConvert.WindowsToIana(TimeZoneInfo.Local.Id, "001"),
                options = new RequestLocationInit.RequestLocationOptions()
                {
                    ver = self.Version.Version.ToString(3)
                }
            };
        }

        public static RequestSyncChannels Convert(this SyncChannels self)
        {
            return new RequestSyncChannels()
            {
                channels = self.CnannelIds.ToArray()
            };
        }
    }
}

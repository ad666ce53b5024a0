/*
 * Renames a camera: a CameraRename is mapped to a request whose channel id and new name are copied
 * over unchanged as strings.
 */
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Models
{
    public class RequestCameraRename
    {
        public string channel_id { get; set; }

        public string name { get; set; }
    }

    public static class CameraRenameEx
    {
        public static RequestCameraRename Convert(this CameraRename self)
        {
            return new RequestCameraRename
            {
                channel_id = self.ChannelId,
                name = self.Name
            };
        }
    }
}

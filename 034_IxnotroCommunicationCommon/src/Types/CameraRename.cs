/*
 * Pairs a channel identifier with a name; the constructor's id parameter is stored as ChannelId.
 */
namespace Ixnotro.Communication.Common.Types
{
    public class CameraRename
    {
        public string ChannelId { get; }
        public string Name { get; }

        public CameraRename(string id, string name)
        {
            ChannelId = id;
            Name = name;
        }
    }

}

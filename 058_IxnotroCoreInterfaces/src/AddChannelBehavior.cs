/*
 * Pairs a video channel with a flag saying whether it was created, both fixed at construction.
 */
namespace Ixnotro.Core.Interfaces
{
    public class AddChannelBehavior
    {
        public IVideoChannel VideoChannel { get; }
        public bool Created { get; }

        public AddChannelBehavior(IVideoChannel videoChannel, bool created)
        {
            VideoChannel = videoChannel;
            Created = created;
        }
    }
}

using Player.Interfaces;

namespace Ixnotro.Service.Contract
{
    /// <summary>
    /// Name and video state of one channel, as the state window lists it.
    /// </summary>
    public class ChannelStateInf
    {
        public string Id { set; get; }
        public string Name { set; get; }
        public EVideoState State { set; get; }
    }
}

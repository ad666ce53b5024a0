namespace Ixnotro.Service.Contract
{
    /// <summary>
    /// One channel as the engine announces it to the UI; every entry repeats the total count.
    /// </summary>
    public class ChannelUiInf : ChannelInf
    {
        public bool Configured { set; get; }
        public int ChannelsCount { set; get; }
    }
}

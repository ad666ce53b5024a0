namespace Ixnotro.Communication.Core.Messages
{
    /// <summary>
    /// A queued channel message, held back until SendAfter and matched against other messages by
    /// ChannelId.
    /// </summary>
    public interface IChannelMessage
    {
        /// <summary>
        /// Id along with what messages are compared via
        /// </summary>
        string ChannelId { get; }

        /// <summary>
        /// This message is able to be sent after SendAfter Date
        /// </summary>
        System.DateTime SendAfter { get; }

        /// <summary>
        /// User can override clutch time increased if message sending failed
        /// </summary>
        bool Clutched();
    }
}

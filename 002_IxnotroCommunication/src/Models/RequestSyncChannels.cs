/*
 * JSON request model listing the channel ids to synchronize.
 */
namespace Ixnotro.Communication.Models
{
    public class RequestSyncChannels
    {
        #region json API

        public string[] channels { get; set; }

        #endregion 
    }
}

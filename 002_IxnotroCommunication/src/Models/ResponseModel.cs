/*
 * Wrappers around a server reply: ResponseModel holds the parsed response and the reply text, and
 * MessageResponseModel pairs that with the message it answers.
 */
using Ixnotro.Communication.Messages;

namespace Ixnotro.Communication.Models
{
    public class MessageResponseModel
    {
        public Message Msg { get; }
        public ResponseModel ResponseModel { get; }

        public MessageResponseModel(Message msg, ResponseModel responseModel)
        {
            Msg = msg;
            this.ResponseModel = responseModel;
        }
    }

    public class ResponseModel
    {
        public IResponse Response { get; }
        /// <summary>
        /// The text the response was parsed from, or the exception message when sending failed.
        /// </summary>
        public string RowResponse { get; }

        public ResponseModel(IResponse response, string rowResponse)
        {
            this.Response = response;
            RowResponse = rowResponse;
        }
    }
}

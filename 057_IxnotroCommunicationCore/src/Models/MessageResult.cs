using System;
using Ixnotro.Communication.Core.Messages;

namespace Ixnotro.Communication.Core.Models
{
	/// <summary>
	/// Links a sent message to the response parsed for it.
	/// </summary>
	public class MessageResponseModel
	{
		public Message Msg { get; }
		public ResponseModel ResponseModel { get; }

		public MessageResponseModel(Message msg, ResponseModel responseModel)
		{
			Msg = msg;
			ResponseModel = responseModel;
		}
	}

	public class ResponseModel
	{
		public IResponse Response { get; }
		/// <summary>
		/// Holds the raw response text so it can be parsed again into a specific type.
		/// </summary>
		public String RowResponse { get; }
		public ResponseModel(IResponse response, String rowResponse)
		{
			Response = response;
			RowResponse = rowResponse;
		}
	}



}

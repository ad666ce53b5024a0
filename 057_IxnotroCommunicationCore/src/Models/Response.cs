using Loggers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ixnotro.Communication.Core.Models
{
	public static class BaseResponse
	{
		/// <summary>
		/// Casting an int to an enum never throws, so unlisted codes come back as undefined enum
		/// values, not UNKNOWN_ERROR.
		/// </summary>
		public static ResponseCodes Convert(int code)
		{
			try
			{
				return (ResponseCodes)code;
			}
			catch (Exception e)
			{
				e.Log($"int error code: {code}");
			}
			return ResponseCodes.UNKNOWN_ERROR;
		}
	}
	public class Response : IResponse
	{
		public int code { get; set; }
		public string msg { get; set; }
		public object result { get; set; }
		public ResponseCodes Code => BaseResponse.Convert(code);
		/// <summary>
		/// Any deserialization failure yields default(T), null for reference types, with nothing
		/// logged.
		/// </summary>
		public T Parse<T>(string argRowResponse)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(argRowResponse);
			}
			catch
			{
				// ignored
			}

			return default;
		}
	}
	public class UnknonResponse : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
		public string result { get; set; }
	}

	/// <summary>
	/// These response types differ only in the type of result, which matches what the service
	/// returns for each code.
	/// </summary>
	public class DublResponse : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
		public string result { get; set; }
	}
	public class ResponseDublicateLocation : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
		public string result { get; set; }
	}
	public class ResponseDublicateChannels : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
		public string[] result { get; set; }
	}

	/// <summary>
	/// Has no result field; only code and message are read.
	/// </summary>
	public class ResponseMissingLocation : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
	}

	public class ResponseInvalidNonce : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
		public int result { get; set; }
	}

	public class ResponseWrongPreset : IResponse
	{
		public ResponseCodes Code => BaseResponse.Convert(code);
		public int code { get; set; }
		public string msg { get; set; }
		public Dictionary<string, int[]> result { get; set; }
	}
}

/*
 * Response models for the server's JSON replies. Every type exposes its numeric code as a
 * ResponseCodes value through BaseResponse.Convert and differs from the others in the shape of
 * result. Response also offers a generic re-parse of the reply text.
 */
using System;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Models
{
    public static class BaseResponse
    {
        public static ResponseCodes Convert(int code)
        {
            try
            {
                // A cast from int to an enum does not check the value, so a code without a named
                // member comes back as an unnamed ResponseCodes value.
                return (ResponseCodes) code;
            }
            catch (Exception e)
            {
                Loggers.Write.Log(e, "int error code: " + code);
            }

            return ResponseCodes.UNKNOWN_ERROR;
        }
    }
    public class Response : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);

        /// <summary>
        /// Ignores this instance and deserializes the given text as T. Any failure is swallowed and
        /// default(T) is returned, which is null for classes.
        /// </summary>
        public T Parse<T>(string argRowResponse)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(argRowResponse);
            }
            catch 
            {

            }

            return default(T);
        }

        #region json API

        public int code { get; set; }
        public string msg { get; set; }

        /// <summary>
        /// Typed as object so that any result shape deserializes; Parse can read the reply text
        /// again as a specific type.
        /// </summary>
        public object result { get; set; }

        #endregion 
    }

    public class UnknonResponse : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);
        #region json API

        public int code { get; set; }
        public string msg { get; set; }
        public string result { get; set; }

        #endregion 
    }
    public class DublResponse : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);
        #region json API

        public int code { get; set; }
        public string msg { get; set; }
        public string result { get; set; }

        #endregion 
    }

    public class ResponseDublicateLocation : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);

        #region json API

        public int code { get; set; }
        public string msg { get; set; }
        public string result { get; set; }

        #endregion 
    }

    public class ResponseDublicateChannels : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);

        #region json API

        public int code { get; set; }
        public string msg { get; set; }
        public string[] result { get; set; }

        #endregion 
    }

    public class ResponseMissingLocation : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);
        #region json API

        public int code { get; set; }
        public string msg { get; set; }

        #endregion 
    }

    public class ResponseInvalidNonce : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);

        #region json API

        public int code { get; set; }
        public string msg { get; set; }
        public int result { get; set; }

        #endregion 
    }

    public class ResponseWrongPreset : IResponse
    {
        public ResponseCodes Code => BaseResponse.Convert(code);

        #region json API

        public int code { get; set; }
        public string msg { get; set; }
        public int[] result { get; set; }

        #endregion 
    }
}

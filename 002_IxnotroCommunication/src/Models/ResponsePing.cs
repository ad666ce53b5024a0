/*
 * JSON models for a ping: an empty request, and a reply whose result is a list of commands, each
 * with string parameters.
 */
namespace Ixnotro.Communication.Models
{
    public class RequestPing
    {
        #region json API

        #endregion 
    }
    public class ResponsePing : Response
    {
        #region json API

        public class Result
        {
            public int cmd { get; set; }

            public string[] @params { get; set; }
        }

        /// <summary>
        /// These hide the same-named members that ResponsePing inherits from Response.
        /// </summary>
        public int code { get; set; }
        public string msg { get; set; }

        public Result[] result { get; set; }

        #endregion 
    }
}

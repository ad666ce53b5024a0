/*
 * Response shape holding a code, a message and a result dictionary that maps string keys to
 * integer values.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Models
{
    class RequestChannelPayment
    {
    }

    public class ResponseChannelPayment
    {
        public int code { get; set; }

        public string msg { get; set; }

        /// <summary>
        ///     id channel_payment
        /// </summary>
        public Dictionary<string, int> result { get; set; }
    }
}

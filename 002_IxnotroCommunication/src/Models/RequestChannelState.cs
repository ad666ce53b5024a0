/*
 * Request shape mapping string keys to channel state info. Each entry holds an integer state and
 * an options payload. Options defaults to a new empty object, so it is non-null unless a caller
 * replaces it with null.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Models
{
    /*----------------------------------------------------------------------------*/

    public class RequestChannelState
    {
        /*----------------------------------------------------------------------------*/

        public class ChannelStateInfo
        {
            public int state { get; set; }

            /// <summary>
            /// Место для опций запуска и остановки
            /// </summary>
            public object options { get; set; } = new object();
        }

        /*----------------------------------------------------------------------------*/

        public Dictionary<string, ChannelStateInfo> states { get; set; }

        /*----------------------------------------------------------------------------*/
    }

    /*----------------------------------------------------------------------------*/
}

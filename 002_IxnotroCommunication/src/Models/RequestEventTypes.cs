/*
 * Response shape whose result carries an array of integer event type codes alongside code and msg.
 */
namespace Ixnotro.Communication.Models
{
    class RequestEventTypes
    {
    }

    public class ResponseEventTypes
    {
        public int code { get; set; }

        public string msg { get; set; }

        public int[] result { get; set; }
    }
}

/*
 * Response shape whose result is an unsigned location value, alongside code and msg.
 */
namespace Ixnotro.Communication.Models
{
    class RequestLocationInfo
    {
    }

    public class ResponseLocationInfo
    {
        public int code { get; set; }

        public string msg { get; set; }

        public uint result { get; set; }
    }
}

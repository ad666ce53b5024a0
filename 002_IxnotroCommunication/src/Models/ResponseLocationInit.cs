/*
 * Reply model carrying a code, a msg and a string array result.
 */
namespace Ixnotro.Communication.Models
{
    public class ResponseLocationInit : IRespopnse
    {
        public int code { get; set; }
        public string msg { get; set; }

        public string[] result { get; set; }
    }
}

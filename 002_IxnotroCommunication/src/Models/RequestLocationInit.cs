/*
 * JSON request model for a location: its name, the local time zone in Windows and IANA form, and
 * an options block carrying the version.
 */
namespace Ixnotro.Communication.Models
{
    public class RequestLocationInit
    {
        #region json API

        public class RequestLocationOptions
        {
            public string ver { get; set; }
        }

        public string name { get; set; }

        public string timezone { get; set; }

        public string posix_timezone { get; set; }

        /// <summary>
        /// Created by default, so options is present even when only the top-level fields are set.
        /// </summary>
        public RequestLocationOptions options { get; set; } = new RequestLocationOptions();

        #endregion 
    }
}

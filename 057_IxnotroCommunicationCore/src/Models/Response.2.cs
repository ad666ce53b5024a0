namespace Ixnotro.Communication.Core.Models
{
    /// <summary>
    /// Result codes from server replies; non-negative values come from the server, negative ones
    /// are local outcomes.
    /// </summary>
    public enum ResponseCodes //LAST VALUE 15
    {
        /// <summary>
        /// Placeholder meaning no result code has been set.
        /// </summary>
        NONE = -100,
        UNKNOWN_ERROR = -3,

        /// <summary>
        /// Negative code for a failure to reach the server.
        /// </summary>
        CONNECTION_FAIL = -1,
        SUCCESS = 0,
        BAD_REQUEST = 1,
        INTERNAL = 2,
        MAINTENANCE = 3,
        VALIDATION = 4,
        ACCESS_DENIED = 5,
        INVALID_NONCE = 6,
        DUPLICATE_CHANNEL = 7,
        LOCATION_MISSING = 8,
        DUPLICATE_LOCATION = 9,
        USER_DISABLED = 10,
        WRONG_CHANNEL_PROFILE = 11,
        INVALID_API_PARAMETER = 12,
        CHANNEL_MISSING = 13,
        INVALID_SOURCE = 14,
        DUPLICATE_EVENT = 15,
    }
    


    public interface IResponse
    {
        ResponseCodes Code { get; }
    }
}

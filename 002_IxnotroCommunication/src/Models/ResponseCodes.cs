/*
 * Codes carried by IResponse.Code. SUCCESS is zero and BAD_REQUEST through DUPLICATE_EVENT run
 * from one to fifteen. UNKNOWN_ERROR, CONNECTION_FAIL and NONE are negative, and -2 is unassigned.
 */
using Logger = Loggers.LoggerEx;

namespace Ixnotro.Communication.Models
{
    public enum ResponseCodes
    {
        NONE = -100,

        UNKNOWN_ERROR = -3,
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
}

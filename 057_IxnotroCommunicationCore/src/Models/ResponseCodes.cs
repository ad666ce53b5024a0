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

        // Names the Rest state machines branch on, joined to the codes above by what each branch
        // does with the reply.
        Success = SUCCESS,
        Ok = SUCCESS,
        OK = SUCCESS,
        /// <summary>
        /// No reply came back; the send is kept for later (queues, disk cache).
        /// </summary>
        Undefined = CONNECTION_FAIL,
        ConnectionError = CONNECTION_FAIL,
        Done = CONNECTION_FAIL,
        NoData = CONNECTION_FAIL,
        SyncChannelsAccessErrors = CONNECTION_FAIL,
        /// <summary>
        /// The reply could not be read.
        /// </summary>
        ERROR = UNKNOWN_ERROR,
        CacheCannotBeDeserialized = UNKNOWN_ERROR,
        GENERAL_ERROR = INTERNAL,
        BUSY = MAINTENANCE,
        NoReceivers = MAINTENANCE,
        IncorrectDate = VALIDATION,
        /// <summary>
        /// The account may no longer use the cloud: the location logs out.
        /// </summary>
        AccessDenied = ACCESS_DENIED,
        AuthInvalid = ACCESS_DENIED,
        Logout = ACCESS_DENIED,
        /// <summary>
        /// The nonce (local unix time) was refused: the location syncs its time.
        /// </summary>
        WrongTime = INVALID_NONCE,
        ServerTime = INVALID_NONCE,
        AnotherCashdeskError = INVALID_NONCE,
        EXPIRED = INVALID_NONCE,
        SyncChannelsValidationErrors = DUPLICATE_CHANNEL,
        InvalidToken = USER_DISABLED,
        NEED_SET_PRESETS = WRONG_CHANNEL_PROFILE,
        /// <summary>
        /// The server does not know the channel: the location syncs its channels again.
        /// </summary>
        NOT_STARTED = CHANNEL_MISSING,
        /// <summary>
        /// The server does not know a source of the channel: the channel is initialised again.
        /// </summary>
        RESTART = INVALID_SOURCE,
    }
    


    public interface IResponse
    {
        ResponseCodes Code { get; }
    }
}

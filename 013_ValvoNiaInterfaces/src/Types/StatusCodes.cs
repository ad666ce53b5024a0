namespace ValvoNia.Interfaces.Types
{
    /// <summary>
    /// Zero means success and every failure is negative.
    /// </summary>
    public enum StatusCodes
    {
        success = 0,
        userNotExists = -1,
        wrongCredentials = -2,
        noActivationsLeft = -3,
        wrongFormat = -4,
        notVerified = -5,
        demoAccount = -6,
        unknown = -7
    }
}

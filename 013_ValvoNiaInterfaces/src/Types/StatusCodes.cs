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
        unknown = -7,

        // The names the licence dialog (049) uses for the same answers, and the two it adds for
        // itself: NothingToDo when the user cancelled the wait, AlreadyActivated.
        Success = success,
        UserNotExists = userNotExists,
        WrongPassword = wrongCredentials,
        NotVerified = notVerified,
        NothingToDo = 1,
        AlreadyActivated = 2
    }
}

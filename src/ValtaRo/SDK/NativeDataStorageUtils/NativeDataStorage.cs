namespace ValtaRo.SDK.NativeDataStorageUtils
{
/// <summary>
/// The state of saved data, the kind of user and the last error, which the game reads.
/// </summary>
public static class NativeDataStorage
{
    public enum SystemState { Initializing, FetchingData, DownloadingSave, Ready, OfflineMode }

    public enum UserType { Unknown, New, Old }

    public enum ErrorType { AuthenticationError, InternalError, TimeoutError, BadInputError }

    public static SystemState State { get; private set; }

    public static UserType CurrentUserType { get; private set; }

    public static ErrorType? LastError { get; private set; }

    internal static void SetState(SystemState state)
    {
        State = state;
    }

    internal static void SetUserType(UserType userType)
    {
        CurrentUserType = userType;
    }

    internal static void ReportError(ErrorType error)
    {
        LastError = error;
    }
}

}

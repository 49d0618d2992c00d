/*
 * View-model enumerations: the account state as shown, and a cloud type that adds Unknown to the
 * REST layer's three.
 */
namespace AccountClient.ViewModel
{
    public enum AccountState
    {
        NotInitialized,
        LoggedIn,
        LoggedOut,
        LicenseExpired,
        SseExpired,
        Error,
        WaitingForEmailConfirmation,
        SigningIn,
        CreatingAccount
    }

    public enum CloudTypeType
    {
        General,
        Unlimited,
        Mobile,
        Unknown
    }
}

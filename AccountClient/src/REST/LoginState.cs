/*
 * Enumerations of an account's sign-in state and of its cloud type.
 */
namespace AccountClient.REST
{
    public enum LoginState
    {
        LoggedOut,
        LoggedIn,
        PartiallyLoggedIn
    }

    public enum CloudTypeType
    {
        General,
        Unlimited,
        Mobile
    }
}

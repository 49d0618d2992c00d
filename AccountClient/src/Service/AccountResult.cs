/*
 * Outcomes an account operation reports: success or a kind of failure.
 */
namespace AccountClient.Service
{
    public enum AccountResult
    {
        Success,
        InternalError,
        BadCredentials,
        AlreadyExists,
        NotCreatedYet,
        NoConnection
    }
}

/*
 * Outcomes reported for a toast; ActivatedFromAc is the one sent by the COM activation callback.
 */
namespace Toast
{
    public enum ActivationType
    {
        Failed,
        Dismissed,
        Timeout,
        Activated,
        ActivatedFromAc,
    }
}

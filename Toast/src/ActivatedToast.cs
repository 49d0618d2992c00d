/*
 * Identifies a toast by id and uri, as read back from its launch arguments.
 */
namespace Toast
{
    public struct ActivatedToast
    {
        public ulong Id;
        public string Uri;
    }
}

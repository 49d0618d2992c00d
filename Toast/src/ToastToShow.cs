/*
 * Input for one toast: Id and Uri round-trip through activation, and an empty Icon or ButtonText
 * omits that part.
 */
namespace Toast
{
    public struct ToastToShow
    {
        public ulong Id;
        public string Title;
        public string Description;
        public string Icon;
        public string ButtonText;
        public string Uri;
    }
}

/*
 * The kinds of link that ILoginService.GetLink can be asked for.
 */
namespace AccountClient.Service
{
    public enum LinkType
    {
        Default,
        Account,
        Help,
        Feedback,
        ReleaseNotes,
        PatentNotices,
        ThirdPartyNotices,
        Uninstall,
        Buy,
        Browse,
        ForgotPassword,
        KB,
        CleanupBox
    }
}

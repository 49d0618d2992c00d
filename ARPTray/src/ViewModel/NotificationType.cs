/*
 * Kinds of notification, which INotificationViewModel shows and hides separately by type.
 */
namespace ARPTray.ViewModel
{
    public enum NotificationType
    {
        Backup,
        ActiveProtection,
        Login
    }
}

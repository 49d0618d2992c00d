/*
 * Exposes a notification bar: whether it shows, its text and a close command, plus calls that show
 * or hide notifications by type or all at once.
 */
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public interface INotificationViewModel
    {
        bool NeedToShowNotification { get; }
        string NotificationText { get; }
        RelayCommand CloseNotificationCommand { get; }

        void ShowNotification(NotificationType type, string text);
        void HideNotification(NotificationType type);
        void HideAllNotification();
    }
}

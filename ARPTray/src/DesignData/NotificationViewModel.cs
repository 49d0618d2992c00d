/*
 * Answers the notification contract with nothing to show: NeedToShowNotification is always false
 * and the close command is null. The show and hide methods ignore their arguments, so calling them
 * never changes what these properties return.
 */
using System.Windows;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using NLog;

namespace ARPTray.DesignData
{
    public class NotificationViewModel : ViewModelBase, INotificationViewModel
    {

        public bool NeedToShowNotification { get { return false; } }

        public string NotificationText { get { return ""; } }

        public RelayCommand CloseNotificationCommand => null;
        
        public void ShowNotification(NotificationType type, string text)
        {
        }

        public void HideNotification(NotificationType type)
        {
        }

        public void HideAllNotification()
        {
        }
    }
}

/*
 * Keeps one message per NotificationType and joins the non-empty ones, separated by newlines, into
 * the single banner text the window binds to. ShowNotification stores a message and raises the
 * banner. HideNotification blanks one entry and lowers the banner only when no text remains.
 * Lowering the banner, including through CloseNotificationCommand, discards every stored message.
 * The banner is not raised while no window is visible or the found window is minimized. In that
 * case the text still updates and the flag stays false.
 */
namespace ARPTray.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;

    public class NotificationViewModel : ViewModelBase, INotificationViewModel
    {
        private bool _needToShowNotification;

        private string _notificationText;

        /// <summary>
        /// Hidden entries are set to null rather than removed; PrepareNotificationText skips them.
        /// </summary>
        private readonly Dictionary<NotificationType, string> _notificationDictionary = new Dictionary<NotificationType, string>();

        private RelayCommand _closeNotificationCommand;

        public bool NeedToShowNotification
        {
            get
            {
                return _needToShowNotification;
            }
            set
            {
                if (value != _needToShowNotification)
                {
                    if (value == true) // true only, otherwise handling invert is too complex
                    {
                        // This takes the first visible Window of any type, not specifically
                        // MainWindow. If there is none, or it is minimized, the method returns
                        // without changing the flag.
                        Window mainWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsVisible);
                        if (mainWindow == null || mainWindow.WindowState == WindowState.Minimized)
                        {
                            return;
                        }
                    }

                    _needToShowNotification = value;
                    if (!_needToShowNotification)
                    {
                        // Clearing on lower means closed messages do not come back. For example,
                        // if a backup error is closed and then a protection message is shown, only
                        // the protection text appears.
                        _notificationDictionary.Clear();
                    }

                    RaisePropertyChanged(() => NeedToShowNotification);
                }
            }
        }

        public string NotificationText
        {
            get
            {
                return _notificationText;
            }

            private set
            {
                if (value != _notificationText)
                {
                    _notificationText = value;
                    RaisePropertyChanged(() => NotificationText);
                }
            }
        }

        public RelayCommand CloseNotificationCommand =>
            _closeNotificationCommand ??
            (_closeNotificationCommand = new RelayCommand(
                () =>
                    {
                        NeedToShowNotification = false;
                    }));

        /// <summary>
        /// Joins the non-empty stored texts. For example, "A" for Backup and "B" for
        /// ActiveProtection give "A\nB", in the Dictionary's enumeration order. No stored text
        /// gives "".
        /// </summary>
        private string PrepareNotificationText()
        {
            string result = "";
            foreach (KeyValuePair<NotificationType, string> keyValuePair in _notificationDictionary)
            {
                if (!string.IsNullOrEmpty(keyValuePair.Value))
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += "\n";
                    }

                    result += keyValuePair.Value;
                }
            }

            return result;
        }

        public void ShowNotification(NotificationType type, string text)
        {
            // Replaces any earlier text of the same type instead of adding a second line.
            _notificationDictionary[type] = text;
            NotificationText = PrepareNotificationText();
            NeedToShowNotification = true;
        }

        public void HideNotification(NotificationType type)
        {
            string text;
            _notificationDictionary.TryGetValue(type, out text);
            // This is a no-op when the type was never shown or is already blank, so no property
            // change is raised.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            _notificationDictionary[type] = null;
            string newNotificationText = PrepareNotificationText();
            NotificationText = newNotificationText;
            // The banner stays up while any other type still has text.
            NeedToShowNotification = !string.IsNullOrEmpty(newNotificationText);
        }

        public void HideAllNotification()
        {
            // Nulls the text. Lowering the flag clears the stored messages only if the banner was
            // up.
            NotificationText = null;
            NeedToShowNotification = false;
        }
    }
}

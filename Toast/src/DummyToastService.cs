/*
 * Stands in on systems before Windows 10: it shows nothing, ShowToast returns null, and Dispose
 * does nothing.
 */
using Windows.UI.Notifications;

namespace Toast
{
    internal class DummyToastService : IToastService
    {
        public void Dispose()
        {
            
        }

        public ToastNotification ShowToast(ToastToShow toastToShow)
        {
            return null;
        }
    }
}

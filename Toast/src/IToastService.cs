/*
 * Shows toasts; disposing releases whatever the implementation registered, such as the COM
 * activator.
 */
using System;
using Windows.UI.Notifications;

namespace Toast
{
    public interface IToastService : IDisposable
    {
        ToastNotification ShowToast(ToastToShow toast);
    }
}

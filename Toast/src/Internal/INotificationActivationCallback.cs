/*
 * COM interface that the Windows notification platform calls when a toast is activated from Action
 * Center; NotificationActivator implements it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Toast.Internal
{
    [ComImport]
    [Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface INotificationActivationCallback
    {
        /// <summary>
        /// invokedArgs carries the launch or button arguments; the marshaler sizes data from
        /// dataCount, the fourth parameter.
        /// </summary>
        void Activate(
            [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [In, MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data,
            [In, MarshalAs(UnmanagedType.U4)] uint dataCount);
    }
}

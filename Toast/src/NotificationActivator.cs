/*
 * Receives toast activations through COM and republishes them on the MVVM Light default messenger.
 * Initialize registers the class as a local-server COM object so Windows can create it when a
 * toast is activated, and keeps the cookie in static state. Unregister uses that cookie and does
 * nothing if Initialize never ran. Activate parses the query-string arguments and sends a
 * ToastActivationNotification.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Web;
using GalaSoft.MvvmLight.Messaging;
using Toast.Internal;

namespace Toast
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INotificationActivationCallback))]
    [Guid("487CBE84-024A-4123-B496-CB85F963AB8E"), ComVisible(true)]
    public class NotificationActivator : INotificationActivationCallback
    {
        private static int? _cookie;
        private static RegistrationServices _regService;

        public static void Initialize()
        {
            _regService = new RegistrationServices();
            // MultipleUse lets one registered class object serve every activation for the life of
            // the process.
            _cookie = _regService.RegisterTypeForComClients(typeof (NotificationActivator), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
        }

        public static void Unregister()
        {
            if (_regService != null && _cookie != null)
            {
                _regService.UnregisterTypeForComClients(_cookie.Value);    
            }
        }
        
        public void Activate(string appUserModelId, string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data, uint dataCount)
        {
            try
            {
                NameValueCollection col = HttpUtility.ParseQueryString(invokedArgs);

                // If id is missing or not a number, ulong.Parse throws and the catch drops the
                // activation without sending anything.
                Messenger.Default.Send(new ToastActivationNotification(new ActivatedToast { Id = ulong.Parse(col["id"]), Uri = col["uri"] }, ActivationType.ActivatedFromAc));
            }
            catch (Exception e)
            {
                
            }
        }

        
    }
}

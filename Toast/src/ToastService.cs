/*
 * Builds Windows toast notifications from ToastToShow values, shows them under the given app id,
 * and turns their failure and dismissal events into ToastActivationNotification messages on the
 * default Messenger. Constructing the service registers the COM activator and Dispose unregisters
 * it. The toast id and uri travel as a query string in the toast's launch attribute, and the event
 * handlers read that attribute back from the notification XML to recover them. Each event is
 * marshalled to the WPF dispatcher before it is handled.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Web;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;
using Application = System.Windows.Application;

namespace Toast
{
    internal class ToastService : IToastService
    {
        private readonly string _appId;

        public ToastService(string appId)
        {
            _appId = appId;

            // Registration happens before any toast is shown, so that activations can reach
            // NotificationActivator.
            NotificationActivator.Initialize();
        }

        public ToastNotification ShowToast(ToastToShow toastToShow)
        {
            // Launch holds the encoded id and uri; GetActivatedToast later parses them back from
            // the XML launch attribute.
            ToastContent content = new ToastContent()
            {
                Launch = GetToastUri(toastToShow),
                
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText
                            {
                                Text = toastToShow.Title,
                                HintStyle = AdaptiveTextStyle.Header
                            },
                            new AdaptiveText
                            {
                                Text = toastToShow.Description,
                                HintStyle = AdaptiveTextStyle.Default
                            }
                        }
                    }
                }

            };

            if (!string.IsNullOrWhiteSpace(toastToShow.Icon))
            {
                string path = new Uri(toastToShow.Icon).AbsoluteUri;
                content.Visual.BindingGeneric.AppLogoOverride = new ToastGenericAppLogo
                {
                    Source = path
                };
            }
            if (!string.IsNullOrWhiteSpace(toastToShow.ButtonText))
            {
                // The button reuses the same id and uri with action=activate appended, so its
                // arguments differ from a body click's only by that key.
                content.Actions = new ToastActionsCustom()
                {
                    Buttons =
                    {
                        new ToastButton(toastToShow.ButtonText, GetToastUri(toastToShow, "activate"))
                    }
                };
            }

            XmlDocument doc = new XmlDocument();
            // The toolkit content is serialized to XML and loaded into a WinRT XmlDocument, which
            // the ToastNotification constructor takes.
            doc.LoadXml(content.GetContent());
            ToastNotification notification = new ToastNotification(doc);
            // Invoke runs each handler synchronously on the WPF dispatcher thread, so Messenger
            // recipients run on the UI thread whatever thread raised the event.
            notification.Activated += (sender, o) => Application.Current.Dispatcher.Invoke(() => OnToastActivated(sender, o));
            notification.Failed += (sender, args) => Application.Current.Dispatcher.Invoke(() => OnToastFailed(sender, args));
            notification.Dismissed += (sender, args) => Application.Current.Dispatcher.Invoke(() => OnToastDismissed(sender, args));

            ToastNotificationManager.CreateToastNotifier(_appId).Show(notification);

            return notification;
        }

        public void Dispose()
        {
            NotificationActivator.Unregister();
        }

        private void OnToastActivated(ToastNotification sender, object o)
        {

        }

        private void OnToastDismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            try
            {
                // A launch string that is missing or malformed makes this throw, and the catch
                // then drops the event without sending.
                var toast = GetActivatedToast(sender);

                // Only UserCanceled and TimedOut are reported; any other reason, such as
                // ApplicationHidden, sends nothing.
                switch (args.Reason)
                {
                    case ToastDismissalReason.UserCanceled:
                        Messenger.Default.Send(new ToastActivationNotification(toast, ActivationType.Dismissed));
                        break;

                    case ToastDismissalReason.TimedOut:
                        Messenger.Default.Send(new ToastActivationNotification(toast, ActivationType.Timeout));
                        break;
                }
            }
            catch (Exception e)
            {
                
            }
        }

        private void OnToastFailed(ToastNotification sender, ToastFailedEventArgs args)
        {
            try
            {
                var toast = GetActivatedToast(sender);
                
                Messenger.Default.Send(new ToastActivationNotification(toast, ActivationType.Failed));
            }
            catch (Exception e)
            {
                
            }
        }

        private static string GetToastUri(ToastToShow toast, string action = null)
        {
            // Parsing an empty string yields a collection whose ToString renders URL-encoded query
            // syntax. Example: Id 5 and Uri page give Id=5&uri=page, and with action activate they
            // give Id=5&uri=page&action=activate.
            NameValueCollection col = HttpUtility.ParseQueryString(string.Empty);
            col.Add("Id", toast.Id.ToString());
            col.Add("uri", toast.Uri);
            if (!string.IsNullOrWhiteSpace(action))
            {
                col.Add("action", action);
            }
            return col.ToString();
        }

        private static ActivatedToast GetActivatedToast(string str)
        {
            NameValueCollection col = HttpUtility.ParseQueryString(str);

            // Key lookups in this parsed collection ignore case, so id finds the Id key written by
            // GetToastUri.
            return new ActivatedToast { Id = ulong.Parse(col["id"]), Uri = col["uri"] };
        }

        private static ActivatedToast GetActivatedToast(ToastNotification notification)
        {
            // Reads the launch attribute from the root toast element; content without that element
            // throws InvalidDataException, which the callers' catch blocks absorb.
            if (notification.Content.SelectSingleNode("/toast") is XmlElement toast)
            {
                return GetActivatedToast(toast.GetAttribute("launch"));
            }

            throw new InvalidDataException("Invalid Toast content");
        }
    }
}

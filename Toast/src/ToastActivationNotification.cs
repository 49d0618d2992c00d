/*
 * Immutable message carrying a toast's identity and what happened to it, sent through the default
 * Messenger.
 */
namespace Toast
{
    public class ToastActivationNotification
    {
        public ActivatedToast Toast { get; }
        public ActivationType Type { get; }

        public ToastActivationNotification(ActivatedToast toast, ActivationType type)
        {
            Toast = toast;
            Type = type;
        }

    }
}

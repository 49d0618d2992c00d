/*
 * Message types that carry an IProcess; the confirmation type reuses the notification's
 * constructor and Process property, so the two differ only by type.
 */
namespace ActiveProtectionClient.ViewModel
{
    using ActiveProtectionClient.REST;

    public class CriticalProcessNotification
    {
        public CriticalProcessNotification(IProcess process)
        {
            this.Process = process;
        }

        public IProcess Process { get; }
    }

    public class CriticalProcessConfirmation : CriticalProcessNotification
    {
        public CriticalProcessConfirmation(IProcess process) : base(process)
        {
        }
    }
}

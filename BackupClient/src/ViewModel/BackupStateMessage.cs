namespace BackupClient.ViewModel
{
    /// <summary>
    /// Sent through the default Messenger when a backup run starts and when it ends.
    /// </summary>
    public class BackupStateMessage
    {
        public BackupStateMessage(BackupStateMessageType type)
        {
            Type = type;
        }

        public BackupStateMessageType Type { get; }
    }
}

/*
 * Started and Finished kinds of backup state messages; Started is the default.
 */
namespace BackupClient.ViewModel
{
    public enum BackupStateMessageType
    {
        Started,
        Finished
    }
}

/*
 * Names the backup progress stages; NotDefined is the default zero value.
 */
namespace BackupClient
{
    public enum BackupProgressStage
    {
        NotDefined,
        Preparing,
        BackingUp
    }

}

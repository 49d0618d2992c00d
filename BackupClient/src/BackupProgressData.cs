/*
 * A running backup's progress: its percent done and its current stage.
 */
namespace BackupClient
{
    public class BackupProgressData
    {
        public int ProgressPercent { get; set; }
        public BackupProgressStage ProgressStage { get; set; }
    }
}

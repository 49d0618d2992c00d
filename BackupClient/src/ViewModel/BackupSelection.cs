namespace BackupClient.ViewModel
{
    /// <summary>
    /// One backup source; Size is the bytes the service counted in it (0 until it has).
    /// </summary>
    public class BackupSelection
    {
        public string Path { get; set; }
        public BackupSelectionType Type { get; set; }
        public ulong Size { get; set; }
    }
}

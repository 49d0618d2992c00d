namespace BackupClient.ViewModel
{
    /// <summary>
    /// The bytes of one MemoryDataType in the backup sources.
    /// </summary>
    public class MemoryDataElement
    {
        public bool Highlited { get; set; }
        public ulong Size { get; set; }
    }
}

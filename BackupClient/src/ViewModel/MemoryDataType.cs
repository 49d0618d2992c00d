/*
 * Categories of memory data, including separate Free and None values.
 */
namespace BackupClient.ViewModel
{
    public enum MemoryDataType
    {
        Pictures,
        Videos,
        Audio,
        Documents,
        System,
        Other,
        Free,
        None
    }

}

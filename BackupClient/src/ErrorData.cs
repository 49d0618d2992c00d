namespace BackupClient
{
    /// <summary>
    /// The error of the last finished run: Category is the service's error kind (for example
    /// networkError), Message its text.
    /// </summary>
    public class ErrorData
    {
        public ErrorData(string category, string message)
        {
            Category = category;
            Message = message;
        }

        public string Category { get; }
        public string Message { get; }
    }
}

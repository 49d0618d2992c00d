using System;
using System.IO;

namespace Utils
{
    /// <summary>
    /// Anonymous client id, kept for the current user in a file under the local application data
    /// folder.
    /// </summary>
    public class ClientId
    {
        private static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ARPTray", "ClientId");

        public ClientId()
        {
            Value = File.Exists(FilePath) ? File.ReadAllText(FilePath).Trim() : null;
            if (!Guid.TryParse(Value, out _))
            {
                Value = Guid.NewGuid().ToString();
                JustCreated = true;
            }
        }

        public string Value { get; }

        public bool JustCreated { get; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, Value);
        }
    }
}

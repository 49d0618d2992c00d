// Stand-in: starts the local services' stand-in on its own.
// Usage: mono LocalServices.exe [port=9110] [name=value ...]
using System;
using System.Linq;
using System.Threading;

namespace LocalServices
{
    /// <summary>
    /// Parses name=value arguments, serves on the port option or 9110, and stops on Enter.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = args.Select(arg => arg.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : string.Empty);
            var port = options.TryGetValue("port", out var value) ? value : "9110";
            using (var host = new ServiceHost($"http://localhost:{port}/", options))
            {
                host.Start();
                Console.WriteLine($"Local services stand-in on http://localhost:{port}/ - press Enter to stop.");
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}

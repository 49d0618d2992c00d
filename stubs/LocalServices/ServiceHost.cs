// Stand-in: the product's local services on this machine (account, notices, backup, active
// protection) and the outside services they reach (cloud sign-in, analytics), served together on
// one local port so that the program and its tests can run without them. Each route keeps its
// state in memory and computes its answers from its input.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace LocalServices
{
    /// <summary>
    /// One group of routes; Handle answers the request and returns true when the path is its own.
    /// </summary>
    public interface IRoutes
    {
        bool Handle(HttpListenerContext context, string path);
    }

    public class ServiceHost : IDisposable
    {
        private readonly string _prefix;
        private readonly List<IRoutes> _routes = new List<IRoutes>();
        private HttpListener _listener;

        public BackupRoutes Backup { get; }
        public ProtectionRoutes Protection { get; }
        public AnalyticsRoutes Analytics { get; }
        public IpnRoutes Ipn { get; }
        public CloudSignInRoutes CloudSignIn { get; }
        public AccountRoutes Account { get; }

        /// <param name="prefix">for example http://localhost:9110/</param>
        /// <param name="options">the command line's name=value pairs, each read by its routes</param>
        public ServiceHost(string prefix, IDictionary<string, string> options)
        {
            _prefix = prefix;
            _routes.Add(Backup = new BackupRoutes());
            _routes.Add(Protection = new ProtectionRoutes(options));
            _routes.Add(Analytics = new AnalyticsRoutes());
            _routes.Add(Ipn = new IpnRoutes(options));
            _routes.Add(CloudSignIn = new CloudSignInRoutes(prefix));
            _routes.Add(Account = new AccountRoutes(CloudSignIn, () => Backup.SourcesSize));
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            Task.Run(() => Listen(_listener));
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        public void Dispose() => Stop();

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath.TrimEnd('/');
                foreach (var routes in _routes)
                {
                    if (routes.Handle(context, path))
                    {
                        return;
                    }
                }

                Http.Reply(context, 404);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{context.Request.HttpMethod} {context.Request.Url}: {ex}");
                try { Http.Reply(context, 500, ex.Message); } catch (Exception) { }
            }
        }
    }
}

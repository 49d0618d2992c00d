using System.Collections.Generic;
using LocalServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The local services' stand-in, started once in-process for the whole run at the address the
    /// clients use (LoginService fixes http://localhost:9110/).
    /// </summary>
    public static class TestHost
    {
        private static ServiceHost _services;

        public static ServiceHost Services
        {
            get
            {
                lock (typeof(TestHost))
                {
                    if (_services == null)
                    {
                        AppSettings.Apply();
                        _services = new ServiceHost("http://localhost:9110/", new Dictionary<string, string>());
                        _services.Start();
                    }

                    return _services;
                }
            }
        }
    }
}

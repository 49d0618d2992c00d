using System;

namespace IpnClient.Service
{
    /// <summary>
    /// The service answered 202: it is still preparing the campaigns.
    /// </summary>
    class IpnNotReadyException : Exception
    {
        public IpnNotReadyException(string message) : base(message)
        {
        }
    }
}

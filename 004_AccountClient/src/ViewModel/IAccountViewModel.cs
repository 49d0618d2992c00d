using System;
using System.Security;
using AccountClient.REST;
using AccountClient.Service;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;

namespace AccountClient.ViewModel
{
    public struct LoginParams
    {
        public string Username { get; set; }
        public SecureString Password { get; set; }
    }

    public struct CreateAccountParams
    {
        public string Username { get; set; }
        public SecureString Password { get; set; }
        public string FirsName { get; set; }
        public string LastName { get; set; }
        public bool BusinessCustomer { get; set; }
    }

    /// <summary>
    /// Settings for the quota polling started after the buy page is opened; Delay and Timeout are
    /// sent as minute and second strings only.
    /// </summary>
    public class QuotaPollSettings
    {
        public TimeSpan Delay { get; set; }
        public TimeSpan Timeout { get; set; }
        public int MaxRetryCount { get; set; }
    }
}

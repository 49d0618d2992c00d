/*
 * Defines the argument types for the account commands, the settings used for quota polling after a
 * purchase link, and the bindable account interface. The interface's properties are read-only to
 * callers and raise change notifications.
 */
using System;
using System.ComponentModel;
using System.Security;
using AccountClient.REST;
using AccountClient.Service;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;

namespace AccountClient.ViewModel
{
    /// <summary>
    /// Argument of LoginCommand; the password stays a SecureString when it is passed on to the
    /// login service.
    /// </summary>
    public struct LoginParams
    {
        public string Username { get; set; }
        public SecureString Password { get; set; }
    }

    /// <summary>
    /// Argument of CreateAccountCommand; each field is forwarded to the service's CreateAccount.
    /// </summary>
    public struct CreateAccountParams
    {
        public string Username { get; set; }
        public SecureString Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool BusinessCustomer { get; set; }
    }

    /// <summary>
    /// Used only when opening a Buy link: Delay and Timeout are sent as whole minutes and seconds,
    /// and MaxRetryCount is sent unchanged.
    /// </summary>
    public class QuotaPollSettings
    {
        public TimeSpan Delay { get; set; }
        public TimeSpan Timeout { get; set; }
        public int MaxRetryCount { get; set; }
    }

    public interface IAccountViewModel : INotifyPropertyChanged
    {
        AccountState State { get; }
        AccountResult LastOperationResult { get; }

        RelayCommand LogoutCommand { get; }
        RelayCommand<LoginParams> LoginCommand { get; }
        RelayCommand<CreateAccountParams> CreateAccountCommand { get; }
        RelayCommand<LinkType> OpenLinkCommand { get; }
        RelayCommand<Uri> OpenAnyLinkCommand { get; }
        RelayCommand UpdateUsageCommand { get; }
        RelayCommand UpdateQuotaCommand { get; }

        string Username { get; }
        ulong Usage { get; }
        ulong Quota { get; }
        bool QuotaIsDefined { get; }
        CloudTypeType CloudType { get; }
        bool HasEverLoggedIn { get; }
    }
}

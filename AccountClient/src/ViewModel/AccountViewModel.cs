/*
 * Keeps the signed-in account's state for the UI by combining a background long poll of account
 * info with commands that log in, create an account, log out, open web links and request usage or
 * quota refreshes through the login service taken from SimpleIoc. The polling loop starts in the
 * constructor and copies each result onto bindable properties on the UI dispatcher. While login or
 * account creation runs, its command sets State; afterwards State is derived from LoginState. All
 * service calls share one cancellation source that Cleanup cancels. Login and account creation can
 * start a background loop that keeps retrying a full login while Username still matches.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AccountClient.Properties;
using AccountClient.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using NLog;

namespace AccountClient.ViewModel
{
    public class AccountViewModel : ViewModelBase, IAccountViewModel
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by the polling loop, every command's service call and TryFullLogin, so cancelling
        /// it in Cleanup stops all of them.
        /// </summary>
        readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        private readonly ILoginService _loginService;
        /// <summary>
        /// Pause in milliseconds between the end of one long poll and the next request.
        /// </summary>
        private const int LongPollRequestDelay = 1000;
        /// <summary>
        /// Long-poll wait sent as text to PollAccountInfo on every pass.
        /// </summary>
        private const string LongPollTimeout = "5m";
        private readonly QuotaPollSettings _quotaPollSettings;
        private const string DefaultLink = "https://account.cloudvendor.example";

        /// <summary>
        /// Written as whole minutes and seconds: 90 seconds gives "1m30s", and 1 hour 5 minutes
        /// gives "65m0s".
        /// </summary>
        private string SerializeDuration(TimeSpan duration)
        {
            // Fractions are truncated, so 1.9 seconds gives "0m1s".
            return $"{(int)duration.TotalMinutes}m{duration.Seconds}s";
        }
        private AccountState _state;
        /// <summary>
        /// Set by the login and create-account commands while they run, and otherwise derived from
        /// LoginState by SetAccountStateByLoginState.
        /// </summary>
        public AccountState State
        {
            get { return _state; }
            private set { Set(ref _state, value); }
        }

        private REST.LoginState _loginState = REST.LoginState.LoggedOut;
        public REST.LoginState LoginState
        {
            get { return _loginState; }
            private set { Set(ref _loginState, value); }
        }

        private AccountResult _lastOperationResult;
        public AccountResult LastOperationResult
        {
            get { return _lastOperationResult; }
            private set { Set(ref _lastOperationResult, value); }
        }

        private string _username;
        public string Username
        {
            get { return _username; }
            private set
            {
                // Set returns true only when the value changed, so the name is saved only on a
                // real change. Clearing it to empty, as SetEmptyState does, leaves the saved last
                // login in place.
                if(Set(ref _username, value) && !String.IsNullOrEmpty(value))
                {
                    Settings.Default.LastSuccessfulLogin = value;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Reads the last non-empty Username saved by the setter, so it survives logout and
        /// restarts.
        /// </summary>
        public static string PersistentUsername => Settings.Default.LastSuccessfulLogin;

        private ulong _usage;
        public ulong Usage
        {
            get { return _usage; }
            set { Set(ref _usage, value); }
        }

        private ulong _quota;
        public ulong Quota
        {
            get { return _quota; }
            set { Set(ref _quota, value); }
        }

        private bool _quotaIsDefined;
        public bool QuotaIsDefined
        {
            get
            {
                return _quotaIsDefined;
            }
            set { Set(ref _quotaIsDefined, value); }
        }

        private CloudTypeType _cloudType;
        public CloudTypeType CloudType
        {
            get
            {
                return _cloudType;
            }
            set { Set(ref _cloudType, value); }
        }

        public AccountViewModel(QuotaPollSettings quotaPollSettings)
        {
            _loginService = SimpleIoc.Default.GetInstance<ILoginService>();
            _quotaPollSettings = quotaPollSettings;
            // Starts the long-poll loop at once as a long-running task; it runs until Cleanup
            // cancels the token.
            Task.Factory.StartNew(() => PollingTask(_cancellationToken.Token), _cancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public override void Cleanup()
        {
            // Stops the polling loop, any pending service calls and any TryFullLogin retry loop.
            _cancellationToken.Cancel();
            base.Cleanup();
        }

        private RelayCommand _logoutCommand;
        public RelayCommand LogoutCommand
        {
            get
            {
                return _logoutCommand ?? (_logoutCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        // State is not changed on success; the polling loop clears the fields once
                        // it sees LoggedOut.
                        bool response = await _loginService.Logout(_cancellationToken.Token);
                        Logger.Info($"SignOut command result: {response}");
                    }
                    catch(Exception e)
                    {
                        Logger.Error($"SignOut command trows: {e.Message}");
                        State = AccountState.Error;
                    }
                }));
            }
        }

        private RelayCommand<LinkType> _openLinkCommand;
        public RelayCommand<LinkType> OpenLinkCommand
        {
            get
            {
                return _openLinkCommand ?? (_openLinkCommand = new RelayCommand<LinkType>(async type =>
                {
                    bool correctLink = false;
                    Uri link = null;
                    try
                    {
                        link = await _loginService.GetLink(type, _cancellationToken.Token);
                    }
                    catch(Exception e)
                    {
                        Logger.Error($"AccountViewModel: Open link command: GetLink: {e}");
                    }
                    // A null or relative link, including one left null by a failed GetLink, falls
                    // back to the fixed default address.
                    if(link != null && link.IsAbsoluteUri)
                    {
                        correctLink = true;
                    }
                    else
                    {
                        link = new Uri(DefaultLink);
                    }
                    try
                    {
                        Process.Start(link.ToString());
                    }
                    catch(Exception e)
                    {
                        Logger.Error($"AccountViewModel: Open link command: {e}");
                    }
                    // Quota polling starts only when the service supplied a usable Buy link, not
                    // when the default address was opened.
                    if(correctLink && type == LinkType.Buy)
                    {
                        // A Delay of 30 seconds is sent as "0m30s" and a Timeout of 2 minutes as
                        // "2m0s".
                        var updateRules = new REST.UpdateRules
                        {
                            Delay = SerializeDuration(_quotaPollSettings.Delay),
                            Timeout = SerializeDuration(_quotaPollSettings.Timeout),
                            MaxRetryCount = _quotaPollSettings.MaxRetryCount
                        };
                        try
                        {
                            await _loginService.StartPollingQuota(updateRules, _cancellationToken.Token);
                        }
                        catch(Exception e)
                        {
                            Logger.Debug($"AccountViewModel: StartPollQuota: {e}");
                        }
                    }
                }));
            }
        }

        private RelayCommand<Uri> _openAnyLinkCommand;
        public RelayCommand<Uri> OpenAnyLinkCommand
        {
            get
            {
                return _openAnyLinkCommand ?? (_openAnyLinkCommand = new RelayCommand<Uri>(async linkToSign =>
                {
                    Uri signedLink = null;
                    try
                    {
                        signedLink = await _loginService.SignLink(linkToSign, _cancellationToken.Token);
                    }
                    catch(Exception e)
                    {
                        Logger.Error($"AccountViewModel: Open any link command: SignLink: {e}");
                    }
                    // When signing fails the unsigned link is opened instead.
                    if(signedLink == null || !signedLink.IsAbsoluteUri)
                    {
                        Logger.Debug($"Cannot sign link: '{linkToSign}'");
                        signedLink = linkToSign;
                    }
                    try
                    {
                        Process.Start(signedLink.ToString());
                    }
                    catch(Exception e)
                    {
                        Logger.Error($"AccountViewModel: Open any link command: {e}");
                    }
                }));
            }
        }

        private RelayCommand<LoginParams> _loginCommand;
        public RelayCommand<LoginParams> LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new RelayCommand<LoginParams>(async loginData =>
                {
                    // SigningIn keeps the polling loop from overwriting State while the login
                    // runs.
                    State = AccountState.SigningIn;
                    // Set only notifies on a change, so resetting to Success first makes a
                    // repeated identical failure still raise PropertyChanged.
                    LastOperationResult = AccountResult.Success;
                    LastOperationResult = await Login(loginData.Username, loginData.Password);
                    // State comes from the LoginState the polling loop last reported, not from the
                    // login result.
                    SetAccountStateByLoginState();
                }));
            }
        }

        /// <summary>
        /// Tries a full login. On NotCreatedYet it falls back to a partial login and, if that
        /// succeeds, leaves TryFullLogin retrying in the background. HttpRequestException maps to
        /// NoConnection and any other exception to InternalError, without logging.
        /// </summary>
        private async Task<AccountResult> Login(string login, SecureString password)
        {
            AccountResult result = AccountResult.InternalError;
            try
            {
                result = await _loginService.Login(login, password, _cancellationToken.Token);
                if(result == AccountResult.NotCreatedYet)
                {
                    result = await _loginService.PartialLogin(login, password, _cancellationToken.Token);
                    if(result == AccountResult.Success)
                    {
                        // TryFullLogin stops at once unless Username is already this login.
                        Username = login;
                        // Awaiting the outer task from StartNew only waits until the async
                        // TryFullLogin first yields, so the retry loop keeps running after Login
                        // returns.
                        await Task.Factory.StartNew(
                            () => TryFullLogin(login, password, _cancellationToken.Token), _cancellationToken.Token,
                            TaskCreationOptions.LongRunning, TaskScheduler.Default);
                    }
                }
                // Reached after a direct successful login and after a successful partial login, so
                // both refresh quota and usage.
                if(result == AccountResult.Success)
                {
                    Username = login;
                    await UpdateUsageQuota();
                }
            }
            catch(HttpRequestException)
            {
                result = AccountResult.NoConnection;
            }
            catch(Exception)
            {
                result = AccountResult.InternalError;
            }
            return result;
        }

        private RelayCommand<CreateAccountParams> _createAccountCommand;
        public RelayCommand<CreateAccountParams> CreateAccountCommand
        {
            get
            {
                return _createAccountCommand ?? (_createAccountCommand = new RelayCommand<CreateAccountParams>(async data =>
                {
                    // CreatingAccount, like SigningIn, stops the polling loop from replacing State
                    // until this command finishes.
                    State = AccountState.CreatingAccount;
                    LastOperationResult = AccountResult.Success;
                    LastOperationResult = await CreateAccount(data.Username, data.Password, data.FirstName,
                        data.LastName, data.BusinessCustomer);
                    SetAccountStateByLoginState();
                }));
            }
        }

        /// <summary>
        /// Creates the account and, when the service reports Success or NotCreatedYet, starts a
        /// background full-login retry for the new user. Returns the creation result;
        /// HttpRequestException becomes NoConnection and other exceptions become InternalError, and
        /// both are logged.
        /// </summary>
        private async Task<AccountResult> CreateAccount(string username, SecureString password,string firstName, string lastName, bool isBusinessCustomer)
        {
            Logger.Debug("AccountViewModel: Creating account...");
            AccountResult result = AccountResult.InternalError;
            try
            {
                result = await _loginService.CreateAccount(username, password, firstName, lastName, isBusinessCustomer, _cancellationToken.Token);
                if(result == AccountResult.Success || result == AccountResult.NotCreatedYet)
                {
                    // Set before the retry loop starts, for the same reason as in Login.
                    Username = username;
                    await Task.Factory.StartNew(() => TryFullLogin(username, password, _cancellationToken.Token), _cancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                }
            }
            catch(HttpRequestException e)
            {
                Logger.Error($"AccountViewModel: CreateAccount: HttpRequestException: {e}");
                result = AccountResult.NoConnection;
            }
            catch(Exception e)
            {
                Logger.Error($"AccountViewModel: CreateAccount: {e}");
                result = AccountResult.InternalError;
            }
            Logger.Debug($"AccountViewModel: create account finished. Result: {result}");
            return result;
        }

        private RelayCommand _updateUsageCommand;
        public RelayCommand UpdateUsageCommand
        {
            get
            {
                return _updateUsageCommand ?? (_updateUsageCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        bool response = await _loginService.UpdateUsage(_cancellationToken.Token);
                        Logger.Debug($"AccountViewModel: UpdateUsageCommand: updateUsageRequest:{response}");
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"AccountViewModel: UpdateUsageCommand: {e}");
                    }
                }));
            }
        }

        private RelayCommand _updateQuotaCommand;
        public RelayCommand UpdateQuotaCommand
        {
            get
            {
                return _updateQuotaCommand ?? (_updateQuotaCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        // Sends no update rules, unlike the Buy path of OpenLinkCommand, which
                        // passes rules built from QuotaPollSettings.
                        bool response = await _loginService.StartPollingQuota(null, _cancellationToken.Token);
                        Logger.Debug($"AccountViewModel: UpdateQuotaCommand: updateQuotaRequest:{response}");
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"AccountViewModel: UpdateQuotaCommand: {e}");
                    }
                }));
            }
        }

        /// <summary>
        /// Requests a quota refresh and then a usage refresh, and only logs failures. If the quota
        /// call throws, the usage call is skipped.
        /// </summary>
        private async Task UpdateUsageQuota()
        {
            try
            {
                bool quotaResult = await _loginService.StartPollingQuota(null, _cancellationToken.Token);
                bool usageResult = await _loginService.UpdateUsage(_cancellationToken.Token);
                Logger.Debug($"AccountViewModel: UpdateUsageQuota: updateQuotaRequest:{quotaResult}, updateUsageRequest:{usageResult}" );
            }
            catch(Exception e)
            {
                Logger.Error($"AccountViewModel: UpdateUsageQuota: {e}");
            }
        }

        /// <summary>
        /// Any service cloud type other than the three named ones becomes Unknown.
        /// </summary>
        private static CloudTypeType ServiceCloudTypeToCloudType(REST.CloudTypeType cloudType)
        {
            switch(cloudType)
            {
                case REST.CloudTypeType.General: return CloudTypeType.General;
                case REST.CloudTypeType.Unlimited: return CloudTypeType.Unlimited;
                case REST.CloudTypeType.Mobile: return CloudTypeType.Mobile;
                default: return CloudTypeType.Unknown;
            }
        }

        /// <summary>
        /// Each pass waits up to LongPollTimeout for account info, applies it on the UI dispatcher,
        /// then pauses LongPollRequestDelay milliseconds. Cancelling the token ends the loop at the
        /// check or during the delay.
        /// </summary>
        private async Task PollingTask(CancellationToken token)
        {
            while(!token.IsCancellationRequested)
            {
                var info = await _loginService.PollAccountInfo(LongPollTimeout, token);
                // Invoke runs synchronously on the UI thread, so bound properties change there and
                // the next poll starts only after they are applied.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if(info != null)
                    {
                        if(info.State != REST.LoginState.LoggedOut)
                        {
                            Logger.Debug($"AccountViewModel: update state: Username: {info.Email}, State: {info.State}");
                            Username = info.Email;
                            LoginState = info.State;
                            Usage = info.Usage;
                            Quota = info.Quota;
                            // Quota counts as defined only after a recorded successful quota
                            // update; DateTime.MinValue marks none.
                            QuotaIsDefined = info.QuotaUpdated != null && info.QuotaUpdated.LastSuccess != DateTime.MinValue;
                            CloudType = ServiceCloudTypeToCloudType(info.CloudType);
                        }
                        else
                        {
                            Logger.Debug("AccountViewModel: PollingTask: user is logged out");
                            SetEmptyState();
                        }
                        // While a login or account creation runs, its command owns State;
                        // otherwise State follows the polled LoginState.
                        if(State != AccountState.SigningIn && State != AccountState.CreatingAccount)
                        {
                            SetAccountStateByLoginState();
                        }
                    }
                    else
                    {
                        Logger.Debug("AccountViewModel: PollingTask: null result - set empty state");
                        // A null poll result clears the account fields the same way a logout does,
                        // then marks the account state as Error.
                        SetEmptyState();
                        State = AccountState.Error;
                    }
                });
                await Task.Delay(LongPollRequestDelay, token);
            }
        }
        /// <summary>
        /// Resets the account fields to logged-out values and leaves State to the caller. The empty
        /// Username also ends any TryFullLogin loop at its next check.
        /// </summary>
        private void SetEmptyState()
        {
            LoginState = REST.LoginState.LoggedOut;
            Username = String.Empty;
            Quota = 0;
            Usage = 0;
            CloudType = CloudTypeType.Unknown;
        }

        /// <summary>
        /// LoggedIn maps to LoggedIn, PartiallyLoggedIn to WaitingForEmailConfirmation, and
        /// anything else to NotInitialized. Either of the first two sets and saves the
        /// HasEverLoggedIn flag.
        /// </summary>
        private void SetAccountStateByLoginState()
        {
            State = LoginState == REST.LoginState.LoggedIn ? 
                        AccountState.LoggedIn : 
                        LoginState == REST.LoginState.PartiallyLoggedIn ? 
                            AccountState.WaitingForEmailConfirmation : 
                            AccountState.NotInitialized;
            if(State != AccountState.NotInitialized)
            {
                Settings.Default.HasEverLoggedIn = true;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Read from the settings flag that SetAccountStateByLoginState sets, so it persists across
        /// restarts.
        /// </summary>
        public bool HasEverLoggedIn => Settings.Default.HasEverLoggedIn;

        /// <summary>
        /// Retries a full login in the background. It stops when a login ends the loop, the
        /// username changes, the token is cancelled or MaxLoginAttemptCount attempts have been
        /// counted.
        /// </summary>
        private async Task TryFullLogin(string login, SecureString password, CancellationToken token)
        {
            int currentAttempt = 0;
            TimeSpan nextDelay = Settings.Default.LoginAttemptDelay;
            while(!token.IsCancellationRequested)
            {
                try
                {
                    // Username changes when another login succeeds or a poll clears it, which ends
                    // this loop.
                    if(Username != login)
                    {
                        break;
                    }
                    // Reset on each pass so a server-supplied wait applies only to the pause right
                    // after it.
                    nextDelay = Settings.Default.LoginAttemptDelay;
                    // TimeSpan.Zero means a login may be tried now; any other value is how long to
                    // wait first.
                    TimeSpan delay = await _loginService.WhenCanLoginToAccountServer(login, password, token);
                    if(delay.Equals(TimeSpan.Zero))
                    {
                        AccountResult result = await _loginService.Login(login, password, token);
                        // These results count as failed attempts. NoConnection retries without
                        // counting, and any other result, such as Success, ends the loop.
                        if(result == AccountResult.NotCreatedYet || result == AccountResult.InternalError)
                        {
                            ++currentAttempt;
                        }
                        else
                        {
                            if(result != AccountResult.NoConnection)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A requested wait also counts as an attempt and replaces the default
                        // pause.
                        ++currentAttempt;
                        nextDelay = delay;
                    }
                }
                catch(TaskCanceledException e)
                {
                    Logger.Error($"Account polling task canceled: {e.Message}");  // just finish the task
                    break;
                }
                catch(Exception exc)
                {
                    Logger.Error($"Account polling task throws: {exc.Message}");
                    ++currentAttempt;
                }

                // For example, with MaxLoginAttemptCount 3 the third counted attempt ends the loop
                // with no further pause; NoConnection results do not count toward the limit.
                if(currentAttempt >= Settings.Default.MaxLoginAttemptCount)
                {
                    break;
                }
                await Task.Delay(nextDelay, token);
            }
        }
    }
}

/*
 * Drives the create-account page. It checks the entered CreateCredentialsViewModel fields, starts
 * the shared IAccountViewModel's CreateAccountCommand, and turns that account model's State and
 * LastOperationResult changes into notifications, field errors and a progress popup. The State
 * handler is attached in the constructor and stays for the object's lifetime. The
 * LastOperationResult, credential and main-window visibility handlers are attached by
 * ConnectStateChangedCommand and removed by DisconnectStateChangedCommand or Cleanup. The popup is
 * open while the account model is in CreatingAccount, and it is refreshed on main-window
 * visibility changes only when the navigation service reports this page as current.
 */
using AccountClient.Service;
using AccountClient.ViewModel;
using ARPTray.Properties;
using ARPTray.Services;
using ARPTray.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using NLog;
using System.ComponentModel;
using System.Windows;

namespace ARPTray.ViewModel
{
public class CreateAccountViewModel : ViewModelBase, ICreateAccountViewModel
{
    /// <summary>
    /// Supplies CurrentPageKey, which decides whether a main-window visibility change refreshes
    /// this page's popup.
    /// </summary>
    private readonly IMainWindowNavigationService _navigationService;
    /// <summary>
    /// Shared account model resolved from SimpleIoc; both its State and its LastOperationResult
    /// notifications drive this page.
    /// </summary>
    private readonly IAccountViewModel _accountViewModel;
    /// <summary>
    /// Created and owned by this view model and exposed through Notification; every message it
    /// shows is posted through the application dispatcher.
    /// </summary>
    private readonly NotificationViewModel _notificationViewModel;

    private RelayCommand _connectStateChangedCommand;
    private RelayCommand _disconnectStateChangedCommand;
    private RelayCommand _createAccountStartCommand;
    /// <summary>
    /// Guards CreateAccountStartCommand: while true, its CanExecute returns false.
    /// </summary>
    private bool _isCreateAccountInProgress;
    /// <summary>
    /// Created lazily by LoadingView, so at most one popup exists per view model.
    /// </summary>
    private ProgressPopup _loadingView;
    /// <summary>
    /// Mirrors whether the account model is in CreatingAccount; only a change of this value shows
    /// or hides the popup.
    /// </summary>
    private bool _loadingPopupOpened;
    private RelayCommand _updateProgressPopupCommand;

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public NotificationViewModel Notification
    {
        get
        {
            return _notificationViewModel;
        }
    }

    public CreateCredentialsViewModel Credentials { get; set; } = new CreateCredentialsViewModel();

    public CreateAccountViewModel(IMainWindowNavigationService navigationService)
    {
        _navigationService = navigationService;
        // Resolved from the container rather than injected, so an IAccountViewModel must be
        // registered before this constructor runs.
        _accountViewModel = SimpleIoc.Default.GetInstance<IAccountViewModel>();
        _notificationViewModel = new NotificationViewModel();

        // Subscribed here rather than in ConnectStateChangedCommand, so the form is cleared and
        // the popup follows State even while the page is disconnected.
        _accountViewModel.PropertyChanged += OnAccountViewPropertyChangedPermanentHandler;
    }

    public override void Cleanup()
    {
        // Detaches only the page-scoped handlers; the State handler added in the constructor stays
        // attached.
        DisconnectStateChangedCommand.Execute(null);
        base.Cleanup();
    }

    private void OnAccountViewPropertyChangedPermanentHandler(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == "State")
        {
            var state = _accountViewModel.State;
            switch (state)
            {
            case AccountState.LoggedOut:
            case AccountState.LoggedIn:
                // Reaching LoggedOut or LoggedIn wipes the whole form, including the password and
                // organization type.
                Credentials.Clear();
                break;
            }
            // Recomputed on every State notification; because the setter acts only on a change, a
            // repeated state does not show the popup again.
            LoadingPopupOpened = _accountViewModel.State == AccountState.CreatingAccount;
        }
    }

    private void OnAccountViewPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Only the outcome of an account operation matters here; other property notifications are
        // ignored.
        if (args.PropertyName == "LastOperationResult")
        {
            switch (_accountViewModel.LastOperationResult)
            {
            case AccountResult.Success:
                // Success removes any field errors left by an earlier failed attempt.
                Credentials.ClearError();
                break;
            // NoConnection only shows a notification and leaves the field errors as they are.
            case AccountResult.NoConnection:
                // Dispatcher.Invoke runs the notification on the UI thread and waits, so this also
                // works when the account model raises the event from another thread.
                Application.Current.Dispatcher.Invoke(
                    () => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.MessageTray6));
                break;
            case AccountResult.AlreadyExists:
                Application.Current.Dispatcher.Invoke(
                    () => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.AccountExistsError));
                // AlreadyExists marks both the username and password fields with the same message
                // through SetError.
                Credentials.SetError(Resources.AccountExistsError);
                break;
            // Any other result is treated as a generic creation failure and marks both fields with
            // that message.
            default:
                Application.Current.Dispatcher.Invoke(
                    () => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.CreateAccountError));
                Credentials.SetError(Resources.CreateAccountError);
                break;
            }
        }
    }

    private void OnCredentialChanged(object sender, PropertyChangedEventArgs args)
    {
            // Makes bound controls re-query CanExecute of the start command whenever a credential
            // field changes.
            CreateAccountStartCommand.RaiseCanExecuteChanged();
    }

    public RelayCommand ConnectStateChangedCommand
    {
        get
        {
            // Connect and Disconnect are meant to be paired: each execution of this command adds
            // one more subscription to each event, so running it twice without a disconnect
            // delivers every notification twice.
            return _connectStateChangedCommand ??
                    (_connectStateChangedCommand = new RelayCommand(() =>
                    {
                        _accountViewModel.PropertyChanged += OnAccountViewPropertyChanged;
                        Credentials.PropertyChanged += OnCredentialChanged;

                        var mainWindow = SimpleIoc.Default.GetInstance<MainWindow>();
                        // When the container returns null for MainWindow, visibility changes are
                        // simply not followed.
                        if (mainWindow != null)
                        {
                            mainWindow.IsVisibleChanged += OnMainWindowVisibleChanged;
                        }
                    }));
        }
    }

    private void OnMainWindowVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        // Whenever the main window is shown or hidden, the popup re-evaluates its own visibility,
        // provided this page is current.
        UpdateProgressPopupCommand?.Execute(null);
    }

    public RelayCommand DisconnectStateChangedCommand
    {
        get
        {
            return _disconnectStateChangedCommand ??
                   (_disconnectStateChangedCommand = new RelayCommand(() =>
                   {
                       // In .NET, removing a handler that was never added does nothing, so this
                       // may run even if ConnectStateChangedCommand never did.
                       _accountViewModel.PropertyChanged -= OnAccountViewPropertyChanged;
                       Credentials.PropertyChanged -= OnCredentialChanged;

                       var mainWindow = SimpleIoc.Default.GetInstance<MainWindow>();
                       if (mainWindow != null)
                       {
                           mainWindow.IsVisibleChanged -= OnMainWindowVisibleChanged;
                       }
                   }));
        }
    }

    public RelayCommand CreateAccountStartCommand
    {
        get
        {
            return _createAccountStartCommand
                    ?? (_createAccountStartCommand = new RelayCommand(
                                                            () =>
                                                            {
                                                                // Set before any check, so CanExecute turns false
                                                                // and LoginNavigateCommand is re-queried for the
                                                                // duration of the body.
                                                                IsCreateAccountInProgress = true;
                                                                try
                                                                {
                                                                    // While the account waits for email confirmation, no
                                                                    // new account is started; only the Message3
                                                                    // notification is shown.
                                                                    if (_accountViewModel.State == AccountState.WaitingForEmailConfirmation)
                                                                    {
                                                                        Application.Current.Dispatcher.Invoke(
                                                                            () => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.Message3));
                                                                        return;
                                                                    }
                                                                    // CheckCredentials rebuilds the field errors;
                                                                    // CreateErrorText then joins the first message of
                                                                    // each failing field, one per line.
                                                                    if (!Credentials.CheckCredentials())
                                                                    {
                                                                        Application.Current.Dispatcher.Invoke(
                                                                            () => _notificationViewModel.ShowNotification(NotificationType.Login, Credentials.CreateErrorText()));
                                                                        return;
                                                                    }

                                                                    // BusinessCustomer is true only for
                                                                    // OrganizationTypes.Business; every other
                                                                    // organization type sends false.
                                                                    _accountViewModel.CreateAccountCommand.Execute(
                                                                        new CreateAccountParams
                                                                        {
                                                                            Username = Credentials.Username,
                                                                            Password = Credentials.SecurePassword,

                                                                            FirstName = Credentials.FirstName,
                                                                            LastName = Credentials.LastName,
                                                                            BusinessCustomer = Credentials.OrganizationType == OrganizationTypes.Business
                                                                        });

                                                                }
                                                                finally
                                                                {
                                                                    // Runs on every path, including the early returns
                                                                    // and any exception from CreateAccountCommand, so
                                                                    // the command becomes available again.
                                                                    IsCreateAccountInProgress = false;
                                                                }
                                                            },
                                                            () => !IsCreateAccountInProgress));
        }
    }

    private bool IsCreateAccountInProgress
    {
        get
        {
            return _isCreateAccountInProgress;
        }

        set
        {
            // Set returns true only when the value actually changes, so both commands are
            // re-queried just on transitions.
            if (Set(ref _isCreateAccountInProgress, value))
            {
                // Asks the main window's login navigation command to re-query its availability
                // whenever a creation start begins or ends.
                SimpleIoc.Default.GetInstance<IMainWindowModel>().LoginNavigateCommand.RaiseCanExecuteChanged();
                CreateAccountStartCommand.RaiseCanExecuteChanged();
            }
        }
    }

        private ProgressPopup LoadingView
        {
            get
            {
                // Built on first use with the main window as owner and this view model as data
                // context; later reads reuse the same popup.
                return _loadingView
                       ?? (_loadingView = new ProgressPopup
                                                {
                                                    Owner = SimpleIoc.Default.GetInstance<MainWindow>(),
                                                    DataContext = this
                                                });
            }
        }

        private bool LoadingPopupOpened
        {
            get
            {
                return _loadingPopupOpened;
            }

            set
            {
                // On a change, UpdateProgressPopupCommand is re-queried, because its CanExecute is
                // this flag, and then the popup is shown or hidden on the UI thread.
                if (Set(ref _loadingPopupOpened, value))
                {
                    UpdateProgressPopupCommand.RaiseCanExecuteChanged();
                    Application.Current.Dispatcher.Invoke(() =>
                                                              {
                                                                  // The field is read inside the dispatched action, so
                                                                  // the popup follows the value that is current when
                                                                  // the action runs.
                                                                  if (_loadingPopupOpened)
                                                                  {
                                                                      LoadingView.ShowAnimated();
                                                                  }
                                                                  else
                                                                  {
                                                                      LoadingView.HideAnimated();
                                                                  }
                                                              });
                }
            }
        }

        public RelayCommand UpdateProgressPopupCommand
        {
            get
            {
                return _updateProgressPopupCommand
                       ?? (_updateProgressPopupCommand = new RelayCommand(
                                                             () =>
                                                                 {
                                                                     // The popup is touched only while the navigation
                                                                     // service reports "CreateAccountView" as the current
                                                                     // page, so visibility changes while another page is
                                                                     // showing leave it alone.
                                                                     if (_navigationService.CurrentPageKey == "CreateAccountView")
                                                                     {
                                                                         LoadingView.UpdateVisibility();
                                                                     }
                                                                 },
                                                             () => LoadingPopupOpened));
            }
        }

        public string ProgressText
        {
            get
            {
                // Fixed text from the resources, the same on every read.
                return Resources.LoadingStatusCreateAccount;
            }
        }
    }

}

/*
 * Runs the tray application's main window. It takes the protection, backup, account and onboarding
 * view models from the SimpleIoc container, and the IPN view model only on Windows 10 or later,
 * and exposes them for binding. Backup state messages from the MVVM Light messenger and State
 * changes from the protection and account view models are turned into banner text on a private
 * NotificationViewModel. Account changes also start or stop backup polling. Commands are built on
 * first access and cached in fields, so every binding gets the same instance. Window and popup
 * work goes through the WPF dispatcher so it runs on the UI thread whichever thread raised the
 * change.
 */
namespace ARPTray.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    using AccountClient.Service;
    using AccountClient.ViewModel;

    using ARPTray.Properties;
    using ARPTray.Services;
    using ARPTray.View;
    using ARPTray.ViewModel.Interfaces;

    using BackupClient;
    using BackupClient.ViewModel;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;

    using ActiveProtectionClient.ViewModel;

    using IpnClient.ViewModel;

    using Utils;

    /// <summary>
    /// Also serves as the drop target for the window through IDroppable: DragEnter and DragLeave
    /// toggle the drop panel, and EndDrop or SelectedPathForbidden finish the drop.
    /// </summary>
    public class MainWindowModel : ViewModelBase, IMainWindowModel, IDroppable
    {
        private readonly IMainWindowNavigationService _navigationService;
        private readonly IActiveProtectionViewModel _apViewModel;
        private readonly IAccountViewModel _accountViewModel;
        private readonly IBackupViewModel _backupViewModel;
        /// <summary>
        /// Left null when the OS major version is below 10, so Ipn returns null there and bindings
        /// to it must tolerate that.
        /// </summary>
        private readonly IIpnViewModel _ipnViewModel;
        /// <summary>
        /// Built here rather than resolved from the container, so only this instance receives the
        /// banners raised by this class, and the view reaches it through Notification.
        /// </summary>
        private readonly NotificationViewModel _notificationViewModel;
        private readonly IOnboardingViewModel _onboardingViewModel;
        /// <summary>
        /// Filled on the first read of CurrentVersion.
        /// </summary>
        private Version _currentVersion;
        private AccountPopup _accountView;
        private AboutPopup _aboutView;
        /// <summary>
        /// These two flags mirror whether the account and about popup windows are currently shown;
        /// their setters do the actual showing and hiding.
        /// </summary>
        private bool _accountPopupOpened;
        private bool _aboutPopupOpened;
        private bool _loggedIn;
        /// <summary>
        /// Guards AddBackupCommand against running again while its folder dialog is open.
        /// </summary>
        private bool _isAddBackupInProgress;
        private RelayCommand _addBackupCommand;
        private RelayCommand _showBackupErrorCommand;
        private RelayCommand _showApErrorCommand;
        private RelayCommand _closeAppCommand;
        private RelayCommand _minimizeCommand;
        private RelayCommand _showAboutPopupCommand;
        private RelayCommand _browseWebRestoreCommand;
        private RelayCommand _cleanupBoxCommand;
        private RelayCommand<object> _notificationClickedCommand;

        // Navigation
        private RelayCommand _mainPageNavigateCommand;
        private RelayCommand _backupSettingsNavigateCommand;
        private RelayCommand _processNavigateCommand;
        private RelayCommand _loginNavigateCommand;
        private RelayCommand _createAccountNavigateCommand;        
        
        public INotificationViewModel Notification => _notificationViewModel;

        /// <summary>
        /// The drop panel stays hidden until a drag enters the window.
        /// </summary>
        private Visibility _dropPanelVisibility = Visibility.Collapsed;

        /// <summary>
        /// Dependencies are resolved before any handler is attached, because the handlers below
        /// dereference these fields as soon as the first event arrives.
        /// </summary>
        public MainWindowModel(
            IMainWindowNavigationService navigationService,
            ILoginService loginService)
        {
            _apViewModel = SimpleIoc.Default.GetInstance<IActiveProtectionViewModel>();
            _backupViewModel = SimpleIoc.Default.GetInstance<IBackupViewModel>();
            _accountViewModel = SimpleIoc.Default.GetInstance<IAccountViewModel>();

            // IPN is supported on Windows 10 and later
            if (Environment.OSVersion.Version.Major >= 10)
            {
                _ipnViewModel = SimpleIoc.Default.GetInstance<IIpnViewModel>();
            }
            
            _notificationViewModel = new NotificationViewModel();
            _onboardingViewModel = SimpleIoc.Default.GetInstance<IOnboardingViewModel>();
            _navigationService = navigationService;

            // Registered with this instance as recipient. Started clears any backup error left
            // from the previous run, and Finished decides from the completed run whether a new
            // error banner is needed.
            Messenger.Default.Register<BackupStateMessage>(
                this,
                message =>
                    {
                        switch (message.Type)
                        {
                            case BackupStateMessageType.Started:
                                _notificationViewModel.HideNotification(NotificationType.Backup);

                                // We need to cascade the update usage from the backup status to account VM backup usage.
                                MainWindow mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault(w => w.IsVisible);
                                // The usage refresh is skipped while no MainWindow is visible, so
                                // a hidden tray window queries nothing.
                                if (mainWindow != null)
                                {
                                    // We get better results by forcing the account view model to query
                                    _accountViewModel.UpdateUsageCommand.Execute(null);
                                }

                                break;
                            case BackupStateMessageType.Finished:
                                OnBackupFinished();
                                break;
                        }
                    });

            _apViewModel.PropertyChanged += (sender, args) =>
                {
                    // Only State changes matter. The banner update is pushed through the
                    // dispatcher because it goes on to read Application.Current.Windows.
                    if (args.PropertyName == nameof(_apViewModel.State))
                    {
                        Application.Current.Dispatcher.Invoke(() => { OnActiveProtectionStateChanged(); });
                    }
                };

            _accountViewModel.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == nameof(_accountViewModel.State))
                    {
                        // LicenseExpired counts as logged in, which matches NavigateByLoginState
                        // sending both states to MainView.
                        LoggedIn = _accountViewModel.State == AccountState.LoggedIn ||
                                   _accountViewModel.State == AccountState.LicenseExpired;
                        if (!LoggedIn)
                        {
                            // Leaving the logged-in states closes the account popup through its
                            // setter.
                            AccountPopupOpened = false;
                        }

                        // Backup polling runs only in the two logged-in states; every other
                        // account state stops it.
                        if (_accountViewModel.State == AccountState.LoggedIn ||
                            _accountViewModel.State == AccountState.LicenseExpired)
                        {
                            _backupViewModel.StartPollCommand.Execute(null);
                        }
                        else
                        {
                            _backupViewModel.StopPollCommand.Execute(null);
                        }
                    }
                };
        }

        /// <summary>
        /// Read once from the executing assembly's name and cached.
        /// </summary>
        public Version CurrentVersion => _currentVersion ?? (_currentVersion = Assembly.GetExecutingAssembly().GetName().Version);

        /// <summary>
        /// Created once and owned by the MainWindow held in the container. AccountPopupOpened only
        /// shows and hides this same instance.
        /// </summary>
        public AccountPopup AccountView => _accountView ?? (_accountView = new AccountPopup { Owner = SimpleIoc.Default.GetInstance<MainWindow>() });

        public AboutPopup AboutView => _aboutView ?? (_aboutView = new AboutPopup());

        public bool AccountPopupOpened
        {
            get
            {
                return _accountPopupOpened;
            }
            set
            {
                // The false argument stops MVVM Light from broadcasting a PropertyChangedMessage;
                // PropertyChanged is still raised. Nothing runs when the value is unchanged.
                if (Set(ref _accountPopupOpened, value, false))
                {
                    Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            if (value)
                            {
                                this.AccountView.CenterWindow();
                                // ShowDialog blocks until the popup closes, so this Invoke call
                                // does not return until then.
                                this.AccountView.ShowDialog();
                            }
                            else
                            {
                                // The popup is hidden rather than closed, because a closed WPF
                                // window cannot be shown again and the cached instance is reused.
                                this.AccountView.Hide();
                            }
                        });
                }
            }
        }

        public bool AboutPopupOpened
        {
            get
            {
                return _aboutPopupOpened;
            }
            set
            {
                if (Set(ref _aboutPopupOpened, value))
                {
                    Application.Current.Dispatcher.Invoke(
                    () =>
                    {
                        // Opening only re-centres the window; BringToForeground below is what puts
                        // it in front.
                        if (_aboutPopupOpened)
                        {
                            AboutView.CenterWindow();
                        }
                        else
                        {
                            AboutView.Hide();
                        }
                    });
                }

                // This check sits outside the Set check, so setting true again while the popup is
                // already open still raises the existing popup to the foreground.
                if (_aboutPopupOpened)
                {
                    Application.Current.Dispatcher.Invoke(() => AboutView.BringToForeground());
                }
            }
        }

        public bool LoggedIn
        {
            get
            {
                return _loggedIn;
            }
            set
            {
                Set(ref _loggedIn, value);
            }
        }

        public IBackupViewModel Backup => _backupViewModel;

        public IActiveProtectionViewModel ActiveProtection => _apViewModel;

        public IAccountViewModel Account => _accountViewModel;

        public IOnboardingViewModel Onboarding => _onboardingViewModel;

        public IIpnViewModel Ipn => _ipnViewModel;

        /// <summary>
        /// The link's href value troubleshoot matches the case in NotificationClickedCommand that
        /// opens the KB link.
        /// </summary>
        private void OnActiveProtectionStateChanged()
        {
            if (_apViewModel.State == ActiveProtectionState.Unavailable)
            {
                _notificationViewModel.ShowNotification(NotificationType.ActiveProtection, Resources.Message2 + " <a href=troubleshoot>" + Resources.Message2Link1 + "</a>");
            }
            else
            {
                _notificationViewModel.HideNotification(NotificationType.ActiveProtection);
            }
        }

        /// <summary>
        /// Maps a backup error category to user text. For example, "hardQuotaLimit" yields the
        /// not-enough-space line plus the quota action on a new line. An unknown or null category
        /// falls to the generic could-not-create message.
        /// </summary>
        private string FormatErrorText(ErrorData errorData)
        {
            string result;
            switch (errorData.Category)
            {
                case "softQuotaLimit":
                case "hardQuotaLimit":
                    result = Resources.BackupErrorNotEnoughtSpace + "\n" + Resources.BackupErrorQuotaAction;
                    break;
                case "networkTimeout":
                case "networkError":
                    result = Resources.BackupErrorNetworkProblems;
                    break;
                case "archiveIsLocked":
                    result = Resources.BackupErrorArchiveLocked;
                    break;
                case "archiveReadOnly":
                    result = Resources.BackupErrorSubscriptionExpired;
                    break;
                default:
                    result = Resources.BackupErrorCouldntCreateBackup;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Shows the last run's error when BackupCompleteInfo carries one and clears the backup
        /// banner otherwise. ShowBackupErrorCommand reuses it to rebuild the banner on demand.
        /// </summary>
        private void OnBackupFinished()
        {
            if (_backupViewModel.BackupCompleteInfo != null && _backupViewModel.BackupCompleteInfo.LastError != null)
            {
                _notificationViewModel.ShowNotification(NotificationType.Backup, FormatErrorText(_backupViewModel.BackupCompleteInfo.LastError));
            }
            else
            {
                _notificationViewModel.HideNotification(NotificationType.Backup);
            }
        }

        /// <summary>
        /// The setter raises CanExecuteChanged, so controls bound to AddBackupCommand are disabled
        /// while the dialog is open.
        /// </summary>
        private bool IsAddBackupInProgress
        {
            get
            {
                return _isAddBackupInProgress;
            }
            set
            {
                _isAddBackupInProgress = value;
                RaisePropertyChanged(() => IsAddBackupInProgress);
                AddBackupCommand.RaiseCanExecuteChanged();
            }
        }
        
        /// <summary>
        /// Opens a multi-select folder picker and splits the chosen paths with
        /// BackupViewModel.IsPathValidForBackup. Accepted paths are staged through the backup
        /// settings model. For example, with one accepted and one rejected path, only the first is
        /// staged and no banner appears. The in-progress flag is set before the dialog opens and
        /// cleared at the end.
        /// </summary>
        public RelayCommand AddBackupCommand =>
            _addBackupCommand ??
            (_addBackupCommand = new RelayCommand(
                () =>
                    {
                        // A re-entrant call returns here while a dialog is already open.
                        if (IsAddBackupInProgress)
                        {
                            return;
                        }

                        IsAddBackupInProgress = true;
                        IEnumerable<string> selectedItems = null;

                        using (var dialog = new OpenFileDialogEx() { PickFolders = true, Multiselect = true })
                        {
                            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                            {
                                selectedItems = dialog.SelectedItems;
                            }
                        }

                        // selectedItems stays null when the dialog is cancelled, so nothing is
                        // staged or reported.
                        if (selectedItems != null)
                        {
                            List<string> notLocalPaths = new List<string>();
                            List<string> localPaths = new List<string>();
                            foreach (String path in selectedItems)
                            {
                                if (BackupViewModel.IsPathValidForBackup(path))
                                {
                                    localPaths.Add(path);
                                }
                                else
                                {
                                    notLocalPaths.Add(path);
                                }
                            }

                            if (localPaths.Count > 0)
                            {
                                SimpleIoc.Default.GetInstance<IBackupSettingsModel>().AddAndStageCommand.Execute(localPaths);
                            }

                            // The local-disk warning appears only when every selected path was
                            // rejected.
                            if (localPaths.Count == 0 && notLocalPaths.Count > 0)
                            {
                                _notificationViewModel.ShowNotification(NotificationType.Backup, Resources.DragAndDropOnlyLocalDiskAllowed);
                            }
                        }
                        // The tutorial is skipped even when the dialog was cancelled.
                        if (Onboarding.IsActive)
                        {
                            Onboarding.SkipTutorialCommand.Execute(null);
                        }

                        IsAddBackupInProgress = false;
                    },
                () => !IsAddBackupInProgress));
        
        /// <summary>
        /// Rebuilds the backup banner from the last completed run, for example after the user
        /// closed it, which also clears the stored messages.
        /// </summary>
        public RelayCommand ShowBackupErrorCommand =>
            _showBackupErrorCommand ??
            (_showBackupErrorCommand = new RelayCommand(
                () => 
                    {
                        OnBackupFinished();
                    }));
       
        /// <summary>
        /// Rebuilds the protection banner from the current State in the same way.
        /// </summary>
        public RelayCommand ShowApErrorCommand =>
            _showApErrorCommand ??
            (_showApErrorCommand = new RelayCommand(
                () =>
                    {
                        OnActiveProtectionStateChanged();
                    }));
        
        /// <summary>
        /// Only hides the main window; it does not shut down the application.
        /// </summary>
        public RelayCommand CloseAppCommand =>
            _closeAppCommand ??
            (_closeAppCommand = new RelayCommand(
                () =>
                    {
                        Application.Current.Dispatcher.Invoke(
                            () =>
                                {
                                    MainWindow mainWindow = SimpleIoc.Default.GetInstance<MainWindow>();
                                    if (mainWindow != null)
                                    {
                                        mainWindow.Hide();
                                    }
                                });
                    },
                () => true));

        /// <summary>
        /// Does nothing if the container yields no MainWindow.
        /// </summary>
        public RelayCommand MinimizeCommand =>
            _minimizeCommand ??
            (_minimizeCommand = new RelayCommand(
                () =>
                    {
                        MainWindow mainWindow = SimpleIoc.Default.GetInstance<MainWindow>();
                        if (mainWindow != null)
                        {
                            mainWindow.WindowState = WindowState.Minimized;
                        }
                    },
                () => true));

        public RelayCommand ShowAboutPopupCommand =>
            _showAboutPopupCommand ??
            (_showAboutPopupCommand = new RelayCommand(
                () =>
                    {
                        this.AboutPopupOpened = true;
                    },
                () => true));

        /// <summary>
        /// Opens the browse link, then closes the account popup, then hides the main window.
        /// </summary>
        public RelayCommand BrowseWebRestoreCommand =>
            _browseWebRestoreCommand ??
            (_browseWebRestoreCommand = new RelayCommand(
                () =>
                    {
                        this.Account.OpenLinkCommand.Execute(LinkType.Browse);
                        this.AccountPopupOpened = false;
                        this.CloseAppCommand.Execute(null);
                    },
                () => true));

        /// <summary>
        /// Runs the same sequence for the cleanup link. The "cleanup" banner link also routes here.
        /// </summary>
        public RelayCommand CleanupBoxCommand =>
            _cleanupBoxCommand ??
            (_cleanupBoxCommand = new RelayCommand(
                () =>
                    {
                        this.Account.OpenLinkCommand.Execute(LinkType.CleanupBox);
                        this.AccountPopupOpened = false;
                        this.CloseAppCommand.Execute(null);
                    },
                () => true));

        /// <summary>
        /// Handles clicks on links inside banner text, keyed by the href value. A null parameter or
        /// an unlisted value matches no case and does nothing.
        /// </summary>
        public RelayCommand<object> NotificationClickedCommand =>
            _notificationClickedCommand ??
            (_notificationClickedCommand = new RelayCommand<object>(
                parameter =>
                    {
                        var clickedUrl = (string)parameter;
                        switch (clickedUrl)
                        {
                            case "cleanup":
                                this.CleanupBoxCommand.Execute(null);
                                break;
                            case "buy":
                                this.Account.OpenLinkCommand.Execute(LinkType.Buy);
                                break;
                            case "troubleshoot":
                                this.Account.OpenLinkCommand.Execute(LinkType.KB);
                                break;
                        }
                    },
                parameter => true));

        public RelayCommand MainPageNavigateCommand => 
            _mainPageNavigateCommand ??
            (_mainPageNavigateCommand = new RelayCommand(
                 () => NavigateByLoginState(_accountViewModel.State)));

        /// <summary>
        /// Chooses the start page from the account state. With SseExpired or NotInitialized,
        /// nothing happens if the user is already on the login or create-account page. Otherwise
        /// the login page is chosen if the account has ever logged in, and the create-account page
        /// if not. States not listed leave the current page unchanged.
        /// </summary>
        private void NavigateByLoginState(AccountState state)
        {
            switch (state)
            {
                case AccountState.SseExpired:
                case AccountState.NotInitialized:
                    if (_navigationService.CurrentPageKey != "CreateAccountView"
                        && _navigationService.CurrentPageKey != "LoginView")
                    {
                        string pageKey = SimpleIoc.Default.GetInstance<IAccountViewModel>().HasEverLoggedIn
                                         ? "LoginView"
                                         : "CreateAccountView";
                        _navigationService.NavigateTo(pageKey);
                    }
                    break;
                case AccountState.LoggedOut:
                    _navigationService.NavigateTo("LoginView");
                    break;
                case AccountState.Error:
                    _navigationService.NavigateTo("CreateAccountView");
                    break;
                case AccountState.LoggedIn:
                case AccountState.LicenseExpired:
                    _navigationService.NavigateTo("MainView");
                    break;
            }
        }


        /// <summary>
        /// Entering backup settings ends any running tutorial first.
        /// </summary>
        public RelayCommand BackupSettingsNavigateCommand =>
            _backupSettingsNavigateCommand ??
            (_backupSettingsNavigateCommand = new RelayCommand(
                () =>
                    {
                        if (Onboarding.IsActive)
                        {
                            Onboarding.SkipTutorialCommand.Execute(null);
                        }

                        _navigationService.NavigateTo("BackupSettingsView");
                    }));

        /// <summary>
        /// Executable only while active protection is Enabled.
        /// </summary>
        public RelayCommand ProcessNavigateCommand =>
            _processNavigateCommand ??
            (_processNavigateCommand = new RelayCommand(
                () =>
                    {
                        _navigationService.NavigateTo("ProcessesView");
                    },
                () => this._apViewModel.State == ActiveProtectionState.Enabled));

        /// <summary>
        /// Disabled in the Error state, which NavigateByLoginState sends to the create-account
        /// page.
        /// </summary>
        public RelayCommand LoginNavigateCommand =>
            _loginNavigateCommand ??
            (_loginNavigateCommand = new RelayCommand(
                () => _navigationService.NavigateTo("LoginView"),
                () => _accountViewModel.State != AccountState.Error));

        /// <summary>
        /// Disabled in LoggedOut, which NavigateByLoginState sends to the login page.
        /// </summary>
        public RelayCommand CreateAccountNavigateCommand =>
            _createAccountNavigateCommand ??
            (_createAccountNavigateCommand = new RelayCommand(
                () => _navigationService.NavigateTo("CreateAccountView"),
                () => _accountViewModel.State != AccountState.LoggedOut));

        public Visibility DropPanelVisibility
        {
            get
            {
                return _dropPanelVisibility;
            }
            set
            {
                // The equality check stops repeated drag events from raising PropertyChanged for a
                // value that did not change.
                if (_dropPanelVisibility == value)
                {
                    return;
                }

                _dropPanelVisibility = value;
                RaisePropertyChanged(() => DropPanelVisibility);
            }
        }

        /// <summary>
        /// Stages every dropped path through the backup settings model without the
        /// IsPathValidForBackup split that AddBackupCommand performs. It then hides the drop panel
        /// and ends any running tutorial.
        /// </summary>
        public void EndDrop(List<string> paths)
        {
            SimpleIoc.Default.GetInstance<IBackupSettingsModel>().AddAndStageCommand.Execute(paths);
            DropPanelVisibility = Visibility.Collapsed;
            if (Onboarding.IsActive)
            {
                Onboarding.SkipTutorialCommand.Execute(null);
            }
        }

        public void DragLeave()
        {
            DropPanelVisibility = Visibility.Collapsed;
        }

        public void DragEnter()
        {
            DropPanelVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The paths are not used. The banner text is the same as the one AddBackupCommand shows
        /// when all its picks are rejected.
        /// </summary>
        public void SelectedPathForbidden(List<string> paths)
        {
            _notificationViewModel.ShowNotification(NotificationType.Backup, Resources.DragAndDropOnlyLocalDiskAllowed);
        }
    }
}

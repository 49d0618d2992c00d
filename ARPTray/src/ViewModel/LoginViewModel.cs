/*
 * Drives the login page. It checks the LoginCredentialsViewModel fields, starts the shared
 * IAccountViewModel's LoginCommand, and turns the account model's State and LastOperationResult
 * changes into notifications, field errors and a progress popup that is open while signing in. The
 * State handler is attached in the constructor and stays for the object's lifetime. The result,
 * credential and main-window visibility handlers are attached by ConnectStateChangedCommand and
 * removed by DisconnectStateChangedCommand or Cleanup. While a login start is being processed,
 * LoginStartCommand is disabled and the main window's create-account navigation command is
 * re-queried.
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
	public class LoginViewModel : ViewModelBase, ILoginViewModel
	{
		private readonly IMainWindowNavigationService _navigationService;
		private readonly IAccountViewModel _accountViewModel;
		private readonly NotificationViewModel _notificationViewModel;

		private RelayCommand _connectStateChangedCommand;
		private RelayCommand _disconnectStateChangedCommand;
		private RelayCommand _loginStartCommand;
		private bool _isLoginInProgress;
		private ProgressPopup _loadingView;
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

		public LoginCredentialsViewModel Credentials { get; set; } = new LoginCredentialsViewModel();

		public LoginViewModel(IMainWindowNavigationService navigationService)
		{
			_navigationService = navigationService;
			// Resolved from SimpleIoc, so an IAccountViewModel must be registered before
			// construction.
			_accountViewModel = SimpleIoc.Default.GetInstance<IAccountViewModel>();
			_notificationViewModel = new NotificationViewModel();

			// Stays attached after Cleanup, so the form is reset and the popup follows State even
			// while the page is disconnected.
			_accountViewModel.PropertyChanged += OnAccountViewPropertyChangedPermanentHandler;

		}

		public override void Cleanup()
		{
			// Detaches only the page-scoped handlers added by ConnectStateChangedCommand.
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
				case AccountState.WaitingForEmailConfirmation:
					// Reaching WaitingForEmailConfirmation shows the Message3 notification on the
					// UI thread, whether or not the page is connected.
					Application.Current.Dispatcher.Invoke(() => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.Message3));
					break;
				case AccountState.LoggedOut:
				case AccountState.LoggedIn:
					// Restores the stored username and empties the password, then drops all field
					// errors.
					Credentials.ClearCredentials();
					Credentials.ClearError();
					break;
				}
				// The popup is open exactly while the account model is in SigningIn; the setter
				// acts only when this value changes.
				LoadingPopupOpened = _accountViewModel.State == AccountState.SigningIn;
			}
		}

		private void OnAccountViewPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "LastOperationResult")
			{
				switch (_accountViewModel.LastOperationResult)
				{
				// A successful operation clears errors left by a failed attempt.
				case AccountResult.Success:
					Credentials.ClearError();
					break;
				// NoConnection shows MessageTray5 without marking any field.
				case AccountResult.NoConnection:
					Application.Current.Dispatcher.Invoke(
						() => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.MessageTray5));
					break;
				// Every other result is shown as a wrong username or password, and both fields are
				// marked with that message.
				default:
					Application.Current.Dispatcher.Invoke(
						() => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.LoginErrorWrongUsernamePassword));
					Credentials.SetError(Resources.LoginErrorWrongUsernamePassword);
					break;
				}
			}
		}

		private void OnCredentialChanged(object sender, PropertyChangedEventArgs args)
		{
			// Re-queries CanExecute of the start command on every credential change.
			LoginStartCommand.RaiseCanExecuteChanged();
		}

		public RelayCommand ConnectStateChangedCommand
		{
			get
			{
				// Each execution adds one more subscription to each event, so it should run once
				// per DisconnectStateChangedCommand.
				return _connectStateChangedCommand ??
                    (_connectStateChangedCommand = new RelayCommand(() =>
                    {
                        _accountViewModel.PropertyChanged += OnAccountViewPropertyChanged;
                        Credentials.PropertyChanged += OnCredentialChanged;

                        var mainWindow = SimpleIoc.Default.GetInstance<MainWindow>();
                        if (mainWindow != null)
                        {
                            mainWindow.IsVisibleChanged += OnMainWindowVisibleChanged;
                        }
                    }));
			}
		}

		private void OnMainWindowVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			// Refreshes the popup when the main window is shown or hidden, provided this page is
			// current.
			UpdateProgressPopupCommand?.Execute(null);
		}

		public RelayCommand DisconnectStateChangedCommand
		{
			get
			{
				return _disconnectStateChangedCommand ??
                   (_disconnectStateChangedCommand = new RelayCommand(() =>
                   {
                       // Removing handlers that were never added does nothing, so this may run
                       // before any connect.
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

		public RelayCommand LoginStartCommand
		{
			get
			{
				return _loginStartCommand
						?? (_loginStartCommand = new RelayCommand(
																() =>
																{
																	// Set before validation, so CanExecute is false and
																	// CreateAccountNavigateCommand is re-queried while
																	// the body runs.
																	IsLoginInProgress = true;
																	try
																	{
																		// No login is started while the account waits for
																		// email confirmation.
																		if (_accountViewModel.State == AccountState.WaitingForEmailConfirmation)
																		{
																			Application.Current.Dispatcher.Invoke(
																				() => _notificationViewModel.ShowNotification(NotificationType.Login, Resources.Message3));
																			return;
																		}
																		// When validation fails, the notification lists the
																		// first message of each failing field, one per line.
																		if (!Credentials.CheckCredentials())
																		{
																			Application.Current.Dispatcher.Invoke(
																				() => _notificationViewModel.ShowNotification(NotificationType.Login, Credentials.CreateErrorText()));
																			return;
																		}

																		// Sends the trimmed username and the SecureString
																		// currently held by the credentials.
																		_accountViewModel.LoginCommand.Execute(
																			new LoginParams
																			{
																				Username = Credentials.Username,
																				Password = Credentials.SecurePassword
																			});

																	}
																	finally
																	{
																		// Reset on every path, including the early returns
																		// and any exception, so the command becomes
																		// available again.
																		IsLoginInProgress = false;
																	}
																},
																() => !IsLoginInProgress));
			}
		}

		private bool IsLoginInProgress
		{
			get
			{
				return _isLoginInProgress;
			}

			set
			{
				// Only real transitions re-query the two commands.
				if (Set(ref _isLoginInProgress, value))
				{
					LoginStartCommand.RaiseCanExecuteChanged();
					SimpleIoc.Default.GetInstance<IMainWindowModel>().CreateAccountNavigateCommand.RaiseCanExecuteChanged();
				}
			}
		}

		private ProgressPopup LoadingView
		{
			get
			{
				// Built on first use with the main window as owner and this view model as data
				// context, then reused.
				return _loadingView
						?? (_loadingView = new ProgressPopup
						{
							Owner = SimpleIoc.Default.GetInstance<MainWindow>(),
							DataContext = this
						});
			}
		}

		/// <summary>
		/// Public here, so a caller outside the class can set it; setting it shows or hides the
		/// popup directly.
		/// </summary>
		public bool LoadingPopupOpened
		{
			get
			{
				return _loadingPopupOpened;
			}

			set
			{
				if (Set(ref _loadingPopupOpened, value))
				{
					// Re-queries UpdateProgressPopupCommand, whose CanExecute is this flag, then
					// shows or hides the popup on the UI thread.
					UpdateProgressPopupCommand.RaiseCanExecuteChanged();
					Application.Current.Dispatcher.Invoke(() =>
																{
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
																		// Acts only while "LoginView" is the navigation
																		// service's current page.
																		if (_navigationService.CurrentPageKey == "LoginView")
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
				return Resources.LoadingStatusSignin;
			}
		}
	}
}

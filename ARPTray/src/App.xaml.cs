using System;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using AccountClient.Service;
using AccountClient.ViewModel;
using ActiveProtectionClient.Service;
using ActiveProtectionClient.ViewModel;
using ARPTray.Properties;
using ARPTray.Services;
using ARPTray.ViewModel;
using BackupClient.Service;
using BackupClient.ViewModel;
using CommandLine;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using IpnClient.ViewModel;
using Utils;
using Application = System.Windows.Application;

namespace ARPTray
{
    /// <summary>
    /// Starts the tray program: reads the command line, registers the real services and view
    /// models, and puts the icon with its menu in the notification area.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The view models, in the order they are cleaned up on exit: those that use others first.
        /// </summary>
        private static readonly Type[] ViewModelTypes =
        {
            typeof(ITrayAlertViewModel), typeof(ProcessesWindowViewModel), typeof(IBackupSettingsViewModel),
            typeof(ICreateAccountViewModel), typeof(ILoginViewModel), typeof(IMainWindowModel),
            typeof(IOnboardingViewModel), typeof(IIpnViewModel), typeof(IBackupSettingsModel),
            typeof(IBackupViewModel), typeof(IAccountViewModel), typeof(IProcessListViewModel),
            typeof(IActiveProtectionViewModel)
        };

        private NotifyIcon _notifyIcon;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // A command line the parser rejects (or --help) ends the program like -e. The -r switch
            // only tells that the program was already relaunched; nothing here relaunches it.
            Options options = null;
            Parser.Default.ParseArguments<Options>(e.Args).WithParsed(o => options = o);
            if (options == null || options.ExitOption)
            {
                Shutdown();
                return;
            }

            Register();

            // Created now, so that alerts open their windows and a critical process asks for
            // confirmation while the main window has never been opened.
            SimpleIoc.Default.GetInstance<ITrayAlertViewModel>();
            SimpleIoc.Default.GetInstance<ProcessesWindowViewModel>();

            _notifyIcon = CreateNotifyIcon();

            if (options.FirstRunOption)
            {
                ShowMainWindow();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Nothing was started when the command line ended the program at once.
            if (_notifyIcon != null)
            {
                _notifyIcon.Dispose();

                foreach (var type in ViewModelTypes)
                {
                    foreach (var instance in SimpleIoc.Default.GetAllCreatedInstances(type))
                    {
                        (instance as ICleanup)?.Cleanup();
                    }
                }
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Each type is created on first use. A type is registered after the types its constructor
        /// resolves.
        /// </summary>
        private static void Register()
        {
            var ioc = SimpleIoc.Default;

            ioc.Register<IActiveProtectionService, ActiveProtectionService>();
            ioc.Register<IActiveProtectionViewModel, ActiveProtectionViewModel>();
            ioc.Register<IProcessListViewModel, ProcessListViewModel>();

            ioc.Register<ILoginService>(() => new LoginService(Settings.Default.UseTestEnvironment));
            ioc.Register<IAccountViewModel>(() => new AccountViewModel(new QuotaPollSettings
            {
                Delay = Settings.Default.QuotaPollDelay,
                Timeout = Settings.Default.QuotaPollTimeout,
                MaxRetryCount = Settings.Default.QuotaPollMaxRetryCount
            }));

            ioc.Register<IBackupService, BackupService>();
            ioc.Register<IBackupViewModel, BackupViewModel>();
            ioc.Register<IBackupSettingsModel, BackupSettingsModel>();

            ioc.Register<IIpnViewModel>(() => new IpnViewModel(new IpnSettings
            {
                Build = Assembly.GetExecutingAssembly().GetName().Version,
                Language = Common.GetCurrentLanguageId(),
                Prepublish = Settings.Default.IpnPrepublish
            }));

            ioc.Register<IMainWindowNavigationService, MainWindowNavigationService>();
            ioc.Register<IOnboardingViewModel, OnboardingViewModel>();
            ioc.Register<IMainWindowModel, MainWindowModel>();
            ioc.Register<ILoginViewModel, LoginViewModel>();
            ioc.Register<ICreateAccountViewModel, CreateAccountViewModel>();
            ioc.Register<IBackupSettingsViewModel, BackupSettingsViewModel>();
            ioc.Register<ITrayAlertViewModel, TrayAlertViewModel>();
            ioc.Register<ProcessesWindowViewModel>();
            ioc.Register<MainWindow>();
        }

        private NotifyIcon CreateNotifyIcon()
        {
            var apViewModel = SimpleIoc.Default.GetInstance<IActiveProtectionViewModel>();

            var menu = new ContextMenuStrip();
            menu.Items.Add(ARPTray.Properties.Resources.TrayOpenMainWindow, null, (s, a) => ShowMainWindow());
            var turnOn = menu.Items.Add(ARPTray.Properties.Resources.TrayTurnOnActiveProtection, null, (s, a) => apViewModel.TurnOnCommand.Execute(null));
            var turnOff = menu.Items.Add(ARPTray.Properties.Resources.TrayTurnOffActiveProtection, null, (s, a) => apViewModel.TurnOffCommand.Execute(null));
            menu.Items.Add(ARPTray.Properties.Resources.TrayManageProcessesActiveProtection, null, (s, a) =>
            {
                ShowMainWindow();
                SimpleIoc.Default.GetInstance<IMainWindowModel>().ProcessNavigateCommand.Execute(null);
            });
            menu.Items.Add(ARPTray.Properties.Resources.TrayAboutPopup, null, (s, a) => SimpleIoc.Default.GetInstance<IMainWindowModel>().ShowAboutPopupCommand.Execute(null));

            // The on and off items follow the commands, which allow only the switch that changes
            // the state.
            menu.Opening += (s, a) =>
            {
                turnOn.Enabled = apViewModel.TurnOnCommand.CanExecute(null);
                turnOff.Enabled = apViewModel.TurnOffCommand.CanExecute(null);
            };

            var notifyIcon = new NotifyIcon
            {
                Icon = new System.Drawing.Icon(GetResourceStream(new Uri("/ARPTray;component/Resources/tray.ico", UriKind.Relative)).Stream),
                ContextMenuStrip = menu,
                Visible = true
            };
            notifyIcon.DoubleClick += (s, a) => ShowMainWindow();

            return notifyIcon;
        }

        private static void ShowMainWindow()
        {
            SimpleIoc.Default.GetInstance<MainWindow>().BringToForeground();
        }
    }
}

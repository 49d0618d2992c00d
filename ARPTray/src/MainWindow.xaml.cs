/*
 * Hosts a window whose frame pages are registered with a shared navigation service from the
 * SimpleIoc container. The constructor makes state changes on the account and protection view
 * models run the main-page navigation command, then shows that page at once. Closing is
 * intercepted so the window is hidden, not destroyed.
 */
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.Serialization.Json;
using System.Security.Permissions;
using GalaSoft.MvvmLight.Ioc;
using ARPTray.Services;
using ARPTray.ViewModel;
using ActiveProtectionClient.ViewModel;
using AccountClient.ViewModel;

namespace ARPTray
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // InitializeComponent must run first so ContentFrame exists when it is handed to the
            // navigation service.
            SetupNavigation();

            // check for events that should navigate to pages automatically
            var accountModel = SimpleIoc.Default.GetInstance<IAccountViewModel>();
            accountModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "State")
                {
                    // Invoke runs the navigation synchronously on the UI dispatcher, so it works
                    // even if the event is raised off that thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        SimpleIoc.Default.GetInstance<IMainWindowModel>().MainPageNavigateCommand.Execute(null);
                    });
                }
            };

            var apViewModel = SimpleIoc.Default.GetInstance<IActiveProtectionViewModel>();
            apViewModel.PropertyChanged += (sender, args) =>
            {
                // Any protection state other than NotDefined sends the window back to the
                // overview.
                if (args.PropertyName == "State" &&
                    apViewModel.State != ActiveProtectionState.NotDefined)
                {
                    SimpleIoc.Default.GetInstance<IMainWindowModel>().MainPageNavigateCommand.Execute(null);
                }
            };

            SimpleIoc.Default.GetInstance<IMainWindowModel>().MainPageNavigateCommand.Execute(null);

            // Cancelling and hiding keeps this window and its pages alive; it reopens on the main
            // page.
            this.Closing += (sender, args) =>
            {
                SimpleIoc.Default.GetInstance<IMainWindowModel>().MainPageNavigateCommand.Execute(null);
                args.Cancel = true;
                Hide();
            };
        }

        private void SetupNavigation()
        {
            var mainWindowNavService = SimpleIoc.Default.GetInstance<IMainWindowNavigationService>();
            // Each page is built once here and kept under its string key.
            mainWindowNavService.Initialize(ContentFrame);
            mainWindowNavService.Configure("LoginView", new View.LoginPage());
            mainWindowNavService.Configure("CreateAccountView", new View.CreateAccountPage());
            mainWindowNavService.Configure("MainView", new View.MainPage());
            mainWindowNavService.Configure("ProcessesView", new View.ProcessesPage());
            mainWindowNavService.Configure("BackupSettingsView", new View.BackupSettingsPage());

            // These are static commands, so this removes the built-in back/forward shortcuts for
            // every frame in the application.
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
        }
    }
}

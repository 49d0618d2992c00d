/*
 * Code-behind for a popup that clears the shared model's AboutPopupOpened flag when it loses
 * activation, and that can center itself. The model and MainWindow both come from the SimpleIoc
 * default container, so both must be registered before these members run.
 */
using System.Windows;
using System.Windows.Controls;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight.Ioc;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for AboutPopup.xaml
    /// </summary>
    public partial class AboutPopup : Window
    {
        public AboutPopup()
        {
            InitializeComponent();
            this.Deactivated += (s, e) =>
            {
                SimpleIoc.Default.GetInstance<IMainWindowModel>().AboutPopupOpened = false;
            };
        }

        public void CenterWindow()
        {
            var mainWindow = SimpleIoc.Default.GetInstance<MainWindow>();

            if (mainWindow.WindowState != WindowState.Minimized &&
                mainWindow.Visibility != Visibility.Hidden &&
                mainWindow.Visibility != Visibility.Collapsed)
            {
                // Centers over the main window only while it is shown. For example, a 400-wide
                // main window at Left 100 and a 200-wide popup give Left 100 + (400 - 200) / 2 =
                // 200.
                this.Left = mainWindow.Left + ((mainWindow.Width) - (this.Width)) / 2;
                this.Top = mainWindow.Top + ((mainWindow.Height) - (this.Height)) / 2;
            }
            else
            {
                this.Left = SystemParameters.PrimaryScreenWidth/2 - (this.Width)/2;
                this.Top = SystemParameters.PrimaryScreenHeight/2 - (this.Height)/2;
            }
        }
    }
}

/*
 * Code-behind for a login page that gives itself keyboard focus, passes its password box to the
 * data context's Credentials object, and keeps that object's SecurePassword in step with the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage : Page
    {
        public LoginPage()
        {
            InitializeComponent();
            this.Loaded += (s, e) => Keyboard.Focus(this);

            if (DataContext != null)
                (DataContext as dynamic).Credentials.ViewPasswordBox = UserPasswordBox;
        }

        private void UserPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Skipped while there is no data context; the Credentials member is resolved at run
            // time through dynamic.
            if (DataContext != null)
                (DataContext as dynamic).Credentials.SecurePassword = (sender as PasswordBox).SecurePassword;
        }
    }
}

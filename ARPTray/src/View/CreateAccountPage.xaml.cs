/*
 * Code-behind for an account creation page that hands its password box to the data context's
 * Credentials object and copies the box's SecurePassword there on each change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for CreateAccountPage.xaml
    /// </summary>
    public partial class CreateAccountPage : Page
    {
        public CreateAccountPage()
        {
            InitializeComponent();
            this.Loaded += (s, e) => Keyboard.Focus(this);

            // Resolved at run time through dynamic, so the data context must expose Credentials; a
            // null context is skipped.
            if(DataContext != null)
                (DataContext as dynamic).Credentials.ViewPasswordBox = UserPasswordBox;
        }

        private void UserPasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
                (DataContext as dynamic).Credentials.SecurePassword = (sender as PasswordBox).SecurePassword;
        }
    }
}

/*
 * Code-behind for a settings page that gives itself keyboard focus once loaded, so keyboard input
 * reaches it without a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for BackupSettingsPage.xaml
    /// </summary>
    public partial class BackupSettingsPage
    {
        public BackupSettingsPage()
        {
            InitializeComponent();
            this.Loaded += (s, e) => Keyboard.Focus(this);
        }
    }
}

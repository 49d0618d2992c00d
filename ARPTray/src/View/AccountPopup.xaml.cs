/*
 * Code-behind for a popup that closes itself, by clearing the shared model's AccountPopupOpened
 * flag, when a mouse press lands outside its bounds, and that centers itself on its owner.
 */
using System.Windows;
using System.Windows.Input;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight.Ioc;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for AccountPopup.xaml
    /// </summary>
    public partial class AccountPopup
    {
        public AccountPopup()
        {
            InitializeComponent();

            // Close if we click outside of the popup
            this.Activated += (s, e) => Mouse.Capture(this, CaptureMode.SubTree);
            this.MouseDown += AccountPopup_MouseDown;
        }

        private void AccountPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(this);

            // Capturing the mouse on activation routes presses outside the window to this handler,
            // where their positions fall outside 0..Width or 0..Height.
            if ((pos.X < 0 ||
                 pos.X > Width ||
                 pos.Y < 0 ||
                 pos.Y > Height))
            {
                SimpleIoc.Default.GetInstance<IMainWindowModel>().AccountPopupOpened = false;
            }
        }

        public void CenterWindow()
        {
            // Without an owner, the position is left unchanged.
            if (Owner == null) return;

            this.Left = Owner.Left + ((Owner.Width / 2) - (this.Width / 2));
            this.Top = Owner.Top + ((Owner.Height / 2) - (this.Height / 2));
        }
    }
}

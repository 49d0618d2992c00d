/*
 * Code-behind for a page whose image falls back to a bundled executable icon when its own source
 * fails to load.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for AlertViewBasic.xaml
    /// </summary>
    public partial class AlertViewBasic : Page
    {
        public AlertViewBasic()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the failed source on whichever Image raised the event.
        /// </summary>
        private void Image_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            ((Image) sender).Source = new BitmapImage(new System.Uri("/ARPTray;component/Resources/exe_icon.png", System.UriKind.Relative));
        }
    }
}

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for MainWindowBackupLoading.xaml
    /// </summary>
    public partial class MainWindowBackupLoading
    {
        public MainWindowBackupLoading()
        {
            InitializeComponent();
        }
    }
}

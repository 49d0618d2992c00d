namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for MainWindowBackupProgress.xaml
    /// </summary>
    public partial class MainWindowBackupProgress
    {
        public MainWindowBackupProgress()
        {
            InitializeComponent();
        }
    }
}

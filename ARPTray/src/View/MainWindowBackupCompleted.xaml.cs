namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for MainWindowBackupCompleted.xaml
    /// </summary>
    public partial class MainWindowBackupCompleted
    {
        public MainWindowBackupCompleted()
        {
            InitializeComponent();
        }
    }
}

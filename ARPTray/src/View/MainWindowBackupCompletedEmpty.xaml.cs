namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for MainWindowBackupCompletedEmpty.xaml
    /// </summary>
    public partial class MainWindowBackupCompletedEmpty
    {
        public MainWindowBackupCompletedEmpty()
        {
            InitializeComponent();
        }
    }
}

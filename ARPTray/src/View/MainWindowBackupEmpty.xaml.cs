namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for MainWindowBackupEmpty.xaml
    /// </summary>
    public partial class MainWindowBackupEmpty
    {
        public MainWindowBackupEmpty()
        {
            InitializeComponent();
        }
    }
}

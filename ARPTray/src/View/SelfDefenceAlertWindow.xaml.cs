namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for SelfDefenceAlertWindow.xaml
    /// </summary>
    public partial class SelfDefenceAlertWindow
    {
        public SelfDefenceAlertWindow()
        {
            InitializeComponent();
        }
    }
}

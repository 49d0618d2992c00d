namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for AffectedFilesView.xaml
    /// </summary>
    public partial class AffectedFilesView
    {
        public AffectedFilesView()
        {
            InitializeComponent();
        }
    }
}

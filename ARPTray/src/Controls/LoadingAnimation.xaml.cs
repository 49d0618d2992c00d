namespace ARPTray.Controls
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }
    }
}

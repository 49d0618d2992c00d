using System.Windows.Controls;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for ProcessesPage.xaml
    /// </summary>
    public partial class ProcessesPage : Page
    {
        public ProcessesPage()
        {
            InitializeComponent();
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using ARPTray.ViewModel;
using IpnClient.ViewModel;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OpenAnyLinkCommand takes a Uri, while the notice holds its address as a string.
        /// </summary>
        private void IpnButton_Click(object sender, RoutedEventArgs e)
        {
            var compaign = (ICompaign)((Button)sender).DataContext;
            ((IMainWindowModel)DataContext).Account.OpenAnyLinkCommand.Execute(new Uri(compaign.Url));
        }
    }
}

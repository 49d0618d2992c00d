/*
 * Matches the account-creation pattern for login: four commands that always return null, a fixed
 * ProgressText, and internal visibility, so only this assembly can create it.
 */
using System.Windows;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.DesignData
{
    class LoginViewModel : ViewModelBase, ILoginViewModel
    {
        #region Commands

        public RelayCommand ConnectStateChangedCommand => null;
        public RelayCommand DisconnectStateChangedCommand => null;
        public RelayCommand LoginStartCommand => null;
        public RelayCommand UpdateProgressPopupCommand => null;

        #endregion

        public string ProgressText => "Test login loading status...";
    }
}

/*
 * Satisfies the account-creation contract with four commands that always return null and a fixed
 * ProgressText. The class is internal, so only this assembly can create it.
 */
using System.Windows;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.DesignData
{
    class CreateAccountViewModel : ViewModelBase, ICreateAccountViewModel
    {
        #region Commands

        public RelayCommand ConnectStateChangedCommand => null;
        public RelayCommand DisconnectStateChangedCommand => null;
        public RelayCommand CreateAccountStartCommand => null;
        public RelayCommand UpdateProgressPopupCommand => null;

        #endregion

        public string ProgressText => "Test create account loading status...";
    }
}

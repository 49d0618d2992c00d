/*
 * Pairs one alert and one self-defence alert from this namespace, built per instance. It does not
 * derive from ViewModelBase, and both of its commands stay null.
 */
using ActiveProtectionClient.ViewModel;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.DesignData
{
    public class TrayAlertViewModel : ITrayAlertViewModel
    {
        public IAlertViewModel Alert { get; } = new AlertViewModel();
        public ISelfDefenceAlertViewModel SelfDefenceAlert { get; } = new SelfDefenceAlertViewModel();

        public RelayCommand ViewAffectedFilesCommand { get; }
        public RelayCommand OpenSettingsCommand { get; }
    }
}

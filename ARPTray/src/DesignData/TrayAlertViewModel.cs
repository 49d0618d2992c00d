using ActiveProtectionClient.ViewModel;
using ARPTray.DesignData;
using ARPTray.ViewModel;

namespace ARPTray .DesignData
{
    /// <summary>
    /// Design-time tray alert that pairs the two sample alert models; both commands are null.
    /// </summary>
    public class TrayAlertViewModel : ARPTray.ViewModel.ITrayAlertViewModel
    {
        public IAlertViewModel Alert { get; } = new AlertViewModel();
        public ISelfDefenceAlertViewModel SelfDefenceAlert { get; } = new SelfDefenceAlertViewModel();

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ViewAffectedFilesCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand OpenSettingsCommand { get; }
    }
}

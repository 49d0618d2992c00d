/*
 * Exposes the tray alert bindings: the alert and self-defence alert models, plus commands to view
 * affected files and open settings.
 */
using ActiveProtectionClient.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public interface ITrayAlertViewModel
    {
        IAlertViewModel Alert { get; }
        ISelfDefenceAlertViewModel SelfDefenceAlert { get; }

        RelayCommand ViewAffectedFilesCommand { get; }
        RelayCommand OpenSettingsCommand { get; }
    }
}

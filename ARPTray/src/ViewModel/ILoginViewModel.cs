/*
 * Exposes the login page's bindings: connection state-change commands, a start command, a progress
 * popup update command and progress text.
 */
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public interface ILoginViewModel
    {
        RelayCommand ConnectStateChangedCommand { get; }
        RelayCommand DisconnectStateChangedCommand { get; }
        RelayCommand LoginStartCommand { get; }
        RelayCommand UpdateProgressPopupCommand { get; }

        string ProgressText { get; }
    }
}

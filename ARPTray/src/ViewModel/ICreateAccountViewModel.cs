/*
 * Exposes the account creation page's bindings: connection state-change commands, a start command,
 * a progress popup update command and progress text.
 */
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public interface ICreateAccountViewModel
    {
        RelayCommand ConnectStateChangedCommand { get; }
        RelayCommand DisconnectStateChangedCommand { get; }
        RelayCommand CreateAccountStartCommand { get; }
        RelayCommand UpdateProgressPopupCommand { get; }

        string ProgressText { get; }
    }
}

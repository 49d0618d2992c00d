/*
 * Describes what the view binds to: the campaign list, the campaign currently shown, the settings
 * and a command that restarts polling. ICleanup lets the owner stop the polling.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IpnClient.ViewModel
{
    public interface IIpnViewModel : INotifyPropertyChanged, ICleanup
    {
        ObservableCollection<ICompaign> Compaigns { get; }
        ICompaign CurrentCompaign { get; }
        IpnSettings Settings { get; }
        RelayCommand<bool> RestartPollingCommand { get; }
    }
}

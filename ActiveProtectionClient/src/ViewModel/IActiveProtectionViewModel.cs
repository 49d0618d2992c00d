/*
 * Defines what the main protection view binds to: on and off commands, the current state,
 * settings, the two alert collections and graph data. INotifyPropertyChanged lets the view refresh
 * when these change.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;
using System.Windows;

namespace ActiveProtectionClient.ViewModel
{
    public interface IActiveProtectionViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        RelayCommand TurnOnCommand { get; }
        RelayCommand TurnOffCommand { get; }

        bool IsActive { get; }
        ActiveProtectionState State { get; }

        Settings Settings { get; }
        ObservableCollection<IAlertViewModel> Alerts { get; }
        ObservableCollection<ISelfDefenceAlertViewModel> SelfDefenceAlerts { get; }

        ProtectionDataCollection ProtectionGraph { get; }
        GraphData LastValue { get; }
    }

    /// <summary>
    /// Unavailable and NotDefined are separate from the on and off states.
    /// </summary>
    public enum ActiveProtectionState
    {
        Enabled,
        Disabled,
        Unavailable,
        NotDefined
    }
}

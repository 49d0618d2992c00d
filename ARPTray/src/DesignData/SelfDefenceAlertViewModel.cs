/*
 * Describes a self-defence alert with a fixed process name and affected path. Id, Type and
 * OkCommand are never assigned, so they read as 0, the enum's default value and null.
 */
using System.Windows;
using ActiveProtectionClient;
using ActiveProtectionClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ARPTray.Properties;

namespace ARPTray.DesignData
{
    class SelfDefenceAlertViewModel : ViewModelBase, ISelfDefenceAlertViewModel
    {
        public int Id { get; }
        public string ProcessName { get; } = "AbraCadabra";
        public string AffectedPath { get; } = @"C:\Solntce\Svetit\Za\Okosh.com";
        public SelfDefenceType Type { get; }
        public RelayCommand OkCommand { get; }
    }
}

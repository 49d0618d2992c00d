/*
 * Exposes what the backup settings page binds to: drop panel visibility, add-folder and
 * edit-source commands, and a notification model.
 */
using System.Windows;
using BackupClient.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public interface IBackupSettingsViewModel
    {
        Visibility DropPanelVisibility { get; }
        RelayCommand AddFolderCommand { get; }
        RelayCommand<BackupSelection> EditSourceCommand { get; }
        INotificationViewModel Notification { get; }
    }
}

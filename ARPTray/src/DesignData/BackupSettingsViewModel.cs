/*
 * Implements the backup settings and drop contracts with inert members: the commands and
 * Notification return null, DropPanelVisibility stays Collapsed unless set directly, and the four
 * drag-and-drop methods ignore their input.
 */
using ARPTray.ViewModel;
using ARPTray.ViewModel.Interfaces;
using BackupClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Windows;

namespace ARPTray.DesignData
{
    public class BackupSettingsViewModel : ViewModelBase, IBackupSettingsViewModel, IDroppable
    {
        /// <summary>
        /// A plain auto-property, so assigning it stores the value but raises no change
        /// notification.
        /// </summary>
        public Visibility DropPanelVisibility { get; set; } = Visibility.Collapsed;
        public RelayCommand AddFolderCommand => null;
        public RelayCommand<BackupClient.ViewModel.BackupSelection> EditSourceCommand => null;

        public INotificationViewModel Notification { get { return null; } }

        public void EndDrop(List<string> paths)
        {
        }

        public void DragLeave()
        {
        }

        public void DragEnter()
        {
        }

        public void SelectedPathForbidden(List<string> paths)
        {
        }
    }
}

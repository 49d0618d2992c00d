/*
 * Lets the user add backup source folders by folder dialog or by drag and drop, and replace one
 * source with another folder. Chosen paths go to the IBackupSettingsModel looked up from
 * SimpleIoc.Default on each call, through its AddSourceCommand or EditSourceCommand. Dialog picks
 * are checked with BackupViewModel.IsPathValidForBackup first, while dropped paths are forwarded
 * as given. DragEnter shows the drop panel, EndDrop and DragLeave hide it, and rejections appear
 * through a lazily created NotificationViewModel.
 */
using BackupClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ARPTray.Properties;
using ARPTray.ViewModel.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using Utils;

namespace ARPTray.ViewModel
{
    public class BackupSettingsViewModel : ViewModelBase, IBackupSettingsViewModel, IDroppable
    {
        /// <summary>
        /// Created on the first read of Notification and reused afterwards, so every message from
        /// this instance goes to one notification model.
        /// </summary>
        private NotificationViewModel _notificationViewModel;
        private Visibility _dropPanelVisibility = Visibility.Collapsed;
        private RelayCommand _addFolderCommand;
        private RelayCommand<BackupSelection> _editSourceCommand;

        public INotificationViewModel Notification => _notificationViewModel ?? (_notificationViewModel = new NotificationViewModel());

        public Visibility DropPanelVisibility 
        {
            get { return _dropPanelVisibility; }
            // Set raises PropertyChanged only when the value changes, so repeated DragEnter calls
            // do not notify the view again.
            set { Set(ref _dropPanelVisibility, value); }
        }
        #region Commands

        /// <summary>
        /// Built once on first read and then cached. Picked folders are split into those
        /// IsPathValidForBackup accepts and those it rejects. Accepted folders are added in one
        /// call, and the notice appears only when every pick was rejected. Example: three folders
        /// with one rejected adds two and shows nothing; two folders, both rejected, adds none and
        /// shows the notice.
        /// </summary>
        public RelayCommand AddFolderCommand => _addFolderCommand ?? (_addFolderCommand = new RelayCommand(() =>
                                                                                {
            using (var openFolderDialog = new OpenFileDialogEx())
            {
                openFolderDialog.PickFolders = true;
                openFolderDialog.Multiselect = true;

                // Any result other than OK ends the command with nothing added.
                if (openFolderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var folders = openFolderDialog.SelectedItems;
                if (folders == null)
                {
                    return;
                }

                var removed = new List<string>();
                var selectedPaths = new List<string>();
                foreach (var folder in folders)
                {
                    if (BackupViewModel.IsPathValidForBackup(folder))
                    {
                        selectedPaths.Add(folder);
                    }
                    else
                    {
                        removed.Add(folder);
                    }
                }

                if (selectedPaths.Count > 0)
                {
                    SimpleIoc.Default.GetInstance<IBackupSettingsModel>().AddSourceCommand.Execute(selectedPaths);
                }

                if (selectedPaths.Count == 0 && removed.Count > 0)
                {
                    Notification.ShowNotification(NotificationType.Backup, Resources.DragAndDropOnlyLocalDiskAllowed);
                }
            }
        }));

        /// <summary>
        /// The selection must not be null, since its Path seeds the dialog's start folder. Only the
        /// first picked folder is used, and the model receives the pair of old selection and new
        /// path.
        /// </summary>
        public RelayCommand<BackupSelection> EditSourceCommand => _editSourceCommand ??
                                                (_editSourceCommand = new RelayCommand<BackupSelection>(
                                                    selection =>
                                                    {
                                                        using (var openFolderDialog = new OpenFileDialogEx())
                                                        {
                                                            openFolderDialog.PickFolders = true;
                                                            openFolderDialog.Multiselect = false;
                                                            openFolderDialog.InitialFolder = selection.Path;

                                                            if (openFolderDialog.ShowDialog() !=
                                                                System.Windows.Forms.DialogResult.OK ||
                                                                !openFolderDialog.SelectedItems.Any())
                                                            {
                                                                return;
                                                            }

                                                            SimpleIoc.Default.GetInstance<IBackupSettingsModel>().EditSourceCommand.Execute(Tuple.Create(selection, openFolderDialog.SelectedItems.First()));
                                                        }
                                                    }));

        #endregion
        /// <summary>
        /// Forwards every dropped path without the IsPathValidForBackup check used by
        /// AddFolderCommand, then hides the panel; if Execute throws, the panel stays visible.
        /// </summary>
        public void EndDrop(List<string> paths)
        {
            SimpleIoc.Default.GetInstance<IBackupSettingsModel>().AddSourceCommand.Execute(paths);
            DropPanelVisibility = Visibility.Collapsed;
        }

        public void DragLeave()
        {
            DropPanelVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The list is not read; the same local-disk message is shown whatever was dropped.
        /// </summary>
        public void SelectedPathForbidden(List<string> paths)
        {
            Notification.ShowNotification(NotificationType.Backup, Resources.DragAndDropOnlyLocalDiskAllowed);
        }

        public void DragEnter()
        {
            DropPanelVisibility = Visibility.Visible;
        }

    }
}

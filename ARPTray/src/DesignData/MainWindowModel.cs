/*
 * Assembles a main window model from fixed parts. It builds its own notification, active
 * protection, backup, account and onboarding view models, and reports logged in with both popups
 * closed. It returns null for the account view and for every command. The drag-and-drop methods do
 * nothing, and Ipn is never assigned, so it reads as null.
 */
using System;
using ARPTray.View;
using ViewModelBase = GalaSoft.MvvmLight.ViewModelBase;
using ActiveProtectionClient.ViewModel;
using ARPTray.ViewModel;
using ARPTray.ViewModel.Interfaces;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using AccountClient.ViewModel;
using BackupClient.ViewModel;
using IpnClient.ViewModel;
using System.Collections.Generic;

namespace ARPTray.DesignData
{
    public class MainWindowModel : ViewModelBase, IMainWindowModel, IDroppable
    {
        #region Constructors

        public MainWindowModel()
        {

        }


        #endregion


        #region Properties
        /// <summary>
        /// NotificationViewModel, BackupViewModel and OnboardingViewModel resolve to the classes in
        /// this namespace, because names in the enclosing namespace win over using directives. Each
        /// MainWindowModel gets its own instances.
        /// </summary>
        public INotificationViewModel Notification { get; } = new NotificationViewModel();
        public IIpnViewModel Ipn { get;  }
        public IActiveProtectionViewModel ActiveProtection { get; } = new ActiveProtectionViewModel();
        public IBackupViewModel Backup { get; } = new BackupViewModel();
        public IAccountViewModel Account { get; } = new AccountViewModel();
        public IOnboardingViewModel Onboarding { get; } = new OnboardingViewModel();

        public Visibility DropPanelVisibility { get; } = Visibility.Collapsed;

        public AccountPopup AccountView => null;

        /// <summary>
        /// Plain auto-properties: setting them stores the value without a change notification.
        /// </summary>
        public bool AccountPopupOpened { get; set; }
        public bool AboutPopupOpened { get; set; }
        public bool LoggedIn { get; set; } = true;

        #region Version
        /// <summary>
        /// A fixed value, not read from the assembly.
        /// </summary>
        public Version CurrentVersion { get; } = new Version(1, 2, 3456);
        #endregion
        
        #endregion

        #region Commands
        public RelayCommand AddBackupCommand => null;
        public RelayCommand ShowBackupErrorCommand => null;
        public RelayCommand ShowApErrorCommand => null;
        public RelayCommand CloseAppCommand => null;
        public RelayCommand MinimizeCommand => null;
        public RelayCommand ShowAboutPopupCommand => null;
        public RelayCommand MainPageNavigateCommand => null;
        public RelayCommand ProcessNavigateCommand => null;
        public RelayCommand BackupSettingsNavigateCommand => null;
        public RelayCommand CreateAccountNavigateCommand => null;
        public RelayCommand LoginNavigateCommand => null;

        #endregion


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

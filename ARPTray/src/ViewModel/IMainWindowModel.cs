/*
 * Exposes what the main window binds to: the feature view models it joins and a notification
 * model, window state such as popups, login and version, and commands for the window, error
 * display and moving between pages.
 */
using System;
using System.Windows;
using AccountClient.ViewModel;
using ActiveProtectionClient.ViewModel;
using ARPTray.View;
using BackupClient.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;
using IpnClient.ViewModel;

namespace ARPTray.ViewModel
{
    public interface IMainWindowModel
    {
        INotificationViewModel Notification { get; }
        IIpnViewModel Ipn { get; }
        IActiveProtectionViewModel ActiveProtection { get; }
        IBackupViewModel Backup { get; }
        IAccountViewModel Account { get; }
        IOnboardingViewModel Onboarding { get; }

        Visibility DropPanelVisibility { get; }
        AccountPopup AccountView { get; }
        /// <summary>
        /// These two are settable, unlike the rest, so two-way bindings can write them.
        /// </summary>
        bool AccountPopupOpened { get; set; }
        bool AboutPopupOpened { get; set; }
        bool LoggedIn { get; }
        Version CurrentVersion { get; }

        RelayCommand AddBackupCommand { get; }
        RelayCommand ShowBackupErrorCommand { get; }
        RelayCommand ShowApErrorCommand { get; }
        RelayCommand CloseAppCommand { get; }
        RelayCommand MinimizeCommand { get; }
        /// <summary>
        /// App's tray menu runs this one directly, and runs ProcessNavigateCommand right after
        /// bringing the main window forward.
        /// </summary>
        RelayCommand ShowAboutPopupCommand { get; }
        RelayCommand MainPageNavigateCommand { get; }
        RelayCommand ProcessNavigateCommand { get; }
        RelayCommand BackupSettingsNavigateCommand { get; }
        RelayCommand CreateAccountNavigateCommand { get; }
        RelayCommand LoginNavigateCommand { get; }
    }
}

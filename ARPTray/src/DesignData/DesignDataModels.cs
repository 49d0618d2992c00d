/*
 * Supplies fixed data objects that stand in for the backup-settings, account and active-protection
 * view models. Each class derives from the MVVM Light ViewModelBase and implements the matching
 * interface, so a view can bind to it in place of the real model. No member runs logic or calls a
 * service. Every value comes from an initializer or an expression body, and a property with
 * neither keeps its type's default, which for the relay commands and the collections is null. The
 * classes share no state with each other; only the active-protection graph lives in a static
 * field, so every instance of that class exposes the same samples.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AccountClient.Service;
using AccountClient.ViewModel;
using ActiveProtectionClient;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;
using ActiveProtectionClient.ViewModel;
using BackupClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Views;
using IpnClient.ViewModel;

namespace ARPTray.DesignData
{
    /// <summary>
    /// Previews a list of three backup selections while none of its commands are set, so a control
    /// bound to one of them has no command to run.
    /// </summary>
    public class BackupSettingsModel : ViewModelBase, IBackupSettingsModel
    {
        

        /// <summary>
        /// These five commands and StageUpdates are get-only with no initializer and no
        /// constructor, so they stay null for the object's lifetime; giving one behaviour means
        /// assigning it in an initializer or a constructor.
        /// </summary>
        public RelayCommand UpdateSourcesCommand { get;  }
        public RelayCommand<List<string>> AddSourceCommand { get; }
        public RelayCommand<List<string>> AddAndStageCommand { get; }
        public RelayCommand<BackupSelection> RemoveSourceCommand { get; }
        public RelayCommand<Tuple<BackupSelection, string>> EditSourceCommand { get; }

        public RelayCommand StageUpdates { get; }

        /// <summary>
        /// Expression-bodied, so each read builds a new collection of new BackupSelection objects.
        /// Items added or removed through one reference are gone on the next read, and change
        /// notifications from one instance never reach a binding that later reads another. The
        /// first entry sets path, type File and size 1024; the second sets size 1024*1024 = 1048576
        /// but no type; the third sets only a path, so its type and size keep their defaults.
        /// </summary>
        public ObservableCollection<BackupSelection> Sources => new ObservableCollection<BackupSelection>()
        {
            new BackupSelection() {Path = @"h:\git\Zenbevel\ATI\ap_freemium\src\ARPTray\Resources\file.txt", Type = BackupSelectionType.File, Size = 1024},
            new BackupSelection() {Path = @"c:\Windows\System32\", Size = 1024*1024},
            new BackupSelection() {Path = @"h:\IVY_REPO\bin\kernel\snapapi\2333\include\"}
        };
    }

    /// <summary>
    /// Previews a signed-in account with a user name, a usage figure and a defined quota; the seven
    /// commands and LastOperationResult have no initializer and keep their defaults.
    /// </summary>
    public class AccountViewModel : ViewModelBase, IAccountViewModel
    {
        /// <summary>
        /// LoggedIn, so the normal signed-in layout is the one previewed.
        /// </summary>
        public AccountState State { get; } = AccountState.LoggedIn;

        /// <summary>
        /// No login, logout or account operation ever runs here, so this stays at the default of
        /// AccountResult.
        /// </summary>
        public AccountResult LastOperationResult { get; }

        /// <summary>
        /// Like the backup model's commands, these seven are null, so login, logout, link and
        /// refresh actions bound to them do nothing.
        /// </summary>
        public RelayCommand LogoutCommand { get; }
        public RelayCommand<LoginParams> LoginCommand { get; }
        public RelayCommand<CreateAccountParams> CreateAccountCommand { get; }
        public RelayCommand<LinkType> OpenLinkCommand { get; }
        public RelayCommand<Uri> OpenAnyLinkCommand { get; }
        public RelayCommand UpdateUsageCommand { get; }
        public RelayCommand UpdateQuotaCommand { get; }

        public string Username { get; } = "demo.user@mail.example";
        /// <summary>
        /// Against Quota this gives 524800000 / 2147483648 ≈ 0.244, so a ratio taken from the two
        /// is about a quarter; in the 1024-based units below it is 524800000 / 1048576 ≈ 500.5 MB.
        /// </summary>
        public ulong Usage { get; } = 524800000;
        /// <summary>
        /// Exactly 2 × 1073741824, which is 2 × GB as defined below.
        /// </summary>
        public ulong Quota { get; } = 2147483648;
        /// <summary>
        /// True together with a nonzero Quota, so the preview covers the case where a quota exists
        /// rather than an unlimited or unknown one.
        /// </summary>
        public bool QuotaIsDefined { get; } = true;
        public CloudTypeType CloudType { get; } = CloudTypeType.General;
        /// <summary>
        /// Kept true to match State = LoggedIn; an account that is signed in has logged in at least
        /// once.
        /// </summary>
        public bool HasEverLoggedIn { get; } = true;

        /// <summary>
        /// Binary size units, each 1024 times the one below: KB 1024, MB 1048576, GB 1073741824, TB
        /// 1099511627776. The UL suffix makes every product a 64-bit unsigned constant; with plain
        /// int literals, 1024 to the fourth power (2^40) would not fit in 32 bits and the constant
        /// expression would fail to compile.
        /// </summary>
        private const ulong TB = 1024UL * 1024UL * 1024UL * 1024UL;
        private const ulong GB = 1024UL * 1024UL * 1024UL;
        private const ulong MB = 1024UL * 1024UL;
        private const ulong KB = 1024UL;
    }

    /// <summary>
    /// Previews enabled, active protection with a graph of sample points; Settings, Alerts and
    /// SelfDefenceAlerts have no initializer and keep their defaults, which for the two collections
    /// is null.
    /// </summary>
    public class ActiveProtectionViewModel : ViewModelBase, IActiveProtectionViewModel
    {
        /// <summary>
        /// Both toggle commands are unassigned, so switching protection on or off from a bound
        /// control runs nothing and State never changes.
        /// </summary>
        public RelayCommand TurnOnCommand { get; }
        public RelayCommand TurnOffCommand { get; }

        /// <summary>
        /// Enabled together with IsActive = true previews the protected state.
        /// </summary>
        public ActiveProtectionState State { get; } = ActiveProtectionState.Enabled;
        public bool IsActive { get; } = true;
        public Settings Settings { get; }
        /// <summary>
        /// Null rather than empty: a WPF ItemsSource bound to either shows no items, while code
        /// that enumerates one without a null check throws NullReferenceException.
        /// </summary>
        public ObservableCollection<IAlertViewModel> Alerts { get; }
        public ObservableCollection<ISelfDefenceAlertViewModel> SelfDefenceAlerts { get; }

        /// <summary>
        /// Returns the static Col rather than building a new collection as
        /// BackupSettingsModel.Sources does, so every read and every instance share one
        /// ProtectionDataCollection and a change made through one reference is seen by all.
        /// </summary>
        public ProtectionDataCollection ProtectionGraph => Col;

        /// <summary>
        /// Built once, when the class is first used, from 120 samples.
        /// WatchedProcesses/TotalProcesses pairs run through 15/54, 10/100, 10/50, 5/120 and a
        /// single 5/110, giving ratios such as 10/50 = 0.2 and 5/120 ≈ 0.042. AlertReceived is true
        /// on scattered points, so the sequence mixes alert and non-alert samples. The list must
        /// stay nonempty, because LastValue takes its last element.
        /// </summary>
        private static readonly ProtectionDataCollection Col = new ProtectionDataCollection(new List<GraphData>
        {
            new GraphData {WatchedProcesses = 15, TotalProcesses = 54, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 15, TotalProcesses = 54, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 15, TotalProcesses = 54, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 15, TotalProcesses = 54, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 100, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = true},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 10, TotalProcesses = 50, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 110, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = true},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false},
            new GraphData {WatchedProcesses = 5, TotalProcesses = 120, AlertReceived = false}
            
        });

        /// <summary>
        /// Static fields are initialized before any instance initializer runs, so Col is already
        /// filled when this runs at construction. Last() returns the final sample, here 5 watched
        /// of 120 with AlertReceived false. The value is read once per instance, so later changes
        /// to Col do not update it.
        /// </summary>
        public GraphData LastValue { get; } = Col.Last();
    }
}

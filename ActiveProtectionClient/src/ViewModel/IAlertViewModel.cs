using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Media.Imaging;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;
using ActiveProtectionClient.Properties;

namespace ActiveProtectionClient.ViewModel
{
    /// <summary>
    /// Derives from ICleanup, so the owner must call Cleanup when it drops the alert to release its
    /// resources.
    /// </summary>
    public interface IAlertViewModel : ICleanup
    {
        int Id { get; }
        string Path { get; }
        string Vendor { get; }
        bool Iterant { get; }
        bool IsCritical { get; }
        bool RememberChoice { get; }
        BitmapImage Icon { get; }
        ObservableCollection<AffectedFileViewModel> AffectedFiles { get; }
        /// <summary>
        /// Counts only files that were restored successfully; set against the size of AffectedFiles
        /// it tells full from partial recovery.
        /// </summary>
        int SuccesfullyRecoveredCount { get; }
        AlertState State { get; }
        RecoveryStatus RestoreState { get; }

        RelayCommand BlockCommand { get; }
        RelayCommand TrustCommand { get; }
        RelayCommand RecoverCommand { get; }
        RelayCommand DontRecoverCommand { get; }
        RelayCommand CloseCommand { get; }
        RelayCommand OkCommand { get; }
    }

    /// <summary>
    /// Lifecycle of one alert: Basic moves to Blocked or Trusted, and a blocked alert can go on
    /// through Recovering to Recovered.
    /// </summary>
    public enum AlertState
    {
        /// <summary>
        /// Alert just came
        /// </summary>
        Basic, 
        /// <summary>
        /// Process was blocked
        /// </summary>
        Blocked,
        /// <summary>
        /// Process was allowed to go on
        /// </summary>
        Trusted,
        /// <summary>
        /// Process is blocked and files are recovering.
        /// </summary>
        Recovering,
        /// <summary>
        /// Files recovering is ended.
        /// </summary>
        Recovered
    }

    /// <summary>
    /// Client-side summary of a restore. PartiallySucceded has no counterpart in
    /// REST.RestoreStatus, so it cannot be copied over one to one.
    /// </summary>
    public enum RecoveryStatus
    {
        NotStarted,
        InProgress,
        Succeded,
        PartiallySucceded,
        Failed
    }
}

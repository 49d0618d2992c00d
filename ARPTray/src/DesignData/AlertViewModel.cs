/*
 * Supplies fixed sample values for an alert: a path, a vendor string, flags, eight affected files
 * with mixed restore statuses, a recovered count, and fixed alert and recovery states. Nothing is
 * computed and no method does any work. Every command, the Id and the Icon are get-only
 * auto-properties that are never assigned, so they read as null or zero.
 */
using System.Collections.ObjectModel;
using System.IO;
using ActiveProtectionClient.ViewModel;
using ActiveProtectionClient.REST;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Media.Imaging;

namespace ARPTray.DesignData
{
    /// <summary>
    /// Derives from ViewModelBase, but none of its own code raises PropertyChanged, because every
    /// value is set once by an initializer.
    /// </summary>
    public class AlertViewModel : ViewModelBase, IAlertViewModel
    {
       
        public string Path { get; } = @"c:\some Path\Some Name.exe";
        public string Vendor { get; } = "asdasd";
        public bool Iterant { get; } = true;
        /// <summary>
        /// The only settable member; a write just stores the value, so a bound control gets no
        /// change notification.
        /// </summary>
        public bool RememberChoice { get; set; } = true;

        /// <summary>
        /// Built once per instance by the initializer. The list holds eight entries: three Failed,
        /// one Succeeded and four NotStarted. Several paths appear twice, so code reading this list
        /// must not assume paths are unique.
        /// </summary>
        public ObservableCollection<AffectedFileViewModel> AffectedFiles { get; } = new ObservableCollection<AffectedFileViewModel>
            {
                new AffectedFileViewModel(new AffectedFile { Path = @"C:\Users\Documents\work\my_data.fib" ,
                                                    Status = RestoreStatus.Failed}),
                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\Documents\work\exterior.fib" ,
                                                    Status = RestoreStatus.Failed}),
                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\interior.fib" ,
                                                    Status = RestoreStatus.Succeeded}),

                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\Documents\work\exterior_24_11_2015.fib" ,
                                                    Status = RestoreStatus.Failed}),
                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\exterior_24_11_2015.fib" ,
                                                    Status = RestoreStatus.NotStarted}),
                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\my_data.fib" ,
                                                    Status = RestoreStatus.NotStarted}),
                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\Documents\work\exterior_24_11_2015.fib" ,
                                                    Status = RestoreStatus.NotStarted}),
                new AffectedFileViewModel(new AffectedFile {Path = @"C:\Users\Documents\work\exterior_24_11_2015.fib" ,
                                                    Status = RestoreStatus.NotStarted}),
            };
        /// <summary>
        /// A fixed number, not counted from AffectedFiles.
        /// </summary>
        public int SuccesfullyRecoveredCount { get; } = 5;
        public AlertState State { get; } = AlertState.Basic;
        public RecoveryStatus RestoreState { get; } = RecoveryStatus.Succeded;
        #region Constructors

        /// <summary>
        /// Does nothing; all values come from the property initializers, which run before this
        /// body.
        /// </summary>
        public AlertViewModel()
        {
        }

        #endregion

        #region IAlertViewModel implementation
        /// <summary>
        /// Never assigned, so Id is 0 and Icon is null.
        /// </summary>
        public int Id { get; }
        public bool IsCritical { get; } = false;
        public BitmapImage Icon { get; }


        /// <summary>
        /// The six commands are get-only and never set, so each reads as null and a bound button
        /// has no command to run.
        /// </summary>
        public RelayCommand BlockCommand
        {
            get;
        }

        public RelayCommand TrustCommand
        {
            get;
        }

        public RelayCommand RecoverCommand
        {
            get;
        }
        public RelayCommand DontRecoverCommand
        {
            get;
        }

        public RelayCommand CloseCommand
        {
            get;
        }

        public RelayCommand OkCommand
        {
            get;
        }
        #endregion
        

    }
}

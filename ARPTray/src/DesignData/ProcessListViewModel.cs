/*
 * Offers a fixed list of four managed processes built on first access, with every command
 * returning null and HasManagedProcesses always true.
 */
using System.Collections.ObjectModel;
using ActiveProtectionClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using ARPTray.Properties;

namespace ARPTray.DesignData
{
    public class ProcessListViewModel : ViewModelBase, IProcessListViewModel
    {

        #region Constructor

        public ProcessListViewModel()
        {
        }
        #endregion

        #region Commands

        public RelayCommand UpdateProcessList => null;
        public RelayCommand<string> AddProcessCommand => null;
        public RelayCommand<IProcess> BlockProcessCommand => null;
        public RelayCommand<IProcess> TrustProcessCommand => null;
        public RelayCommand<IProcess> DeleteProcessCommand => null;
        #endregion

        #region Server data functions
        /// <summary>
        /// Backs Processes lazily: the first read creates the four-entry collection and later reads
        /// return the same instance, so edits to it persist. Process here is the class in this
        /// namespace. Only the first entry sets IsCritical, CanDelete and an explicit CanBlock of
        /// false; the other three keep default flags.
        /// </summary>
        private ObservableCollection<IProcess> _processes;

        /// <summary>
        /// Get all managed processes.
        /// </summary>

        public ObservableCollection<IProcess> Processes => 
        _processes ?? (_processes = new ObservableCollection<IProcess>() {
            new Process() { Status = ProcessStatus.Trusted, Path = @"C:\Program Files\Adobe\Adobe Photoshop CS6 (64 Bit)\Photoshop.exe", IsCritical = true, CanBlock = false, CanDelete = true},
            new Process() { Status = ProcessStatus.Blocked, Path = @"C:\Windows(x86)\System32\fakedllhost.exe" },
            new Process() { Status = ProcessStatus.Trusted, Path = @"C:\Windows\Tempoary Files\FakeOffice\word.exe"},
            new Process() { Status = ProcessStatus.Suspicious, Path = @"C:\Windows\System32\dllhost.exe" }});

        /// <summary>
        /// A constant, not derived from Processes.
        /// </summary>
        public bool HasManagedProcesses => true;
        #endregion
    }
}

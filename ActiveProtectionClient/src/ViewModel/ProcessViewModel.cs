using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using System.Linq;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;

namespace ActiveProtectionClient.ViewModel
{
    /// <summary>
    /// Status has a setter so the list can change a row's state in place after a block or trust
    /// without reloading.
    /// </summary>
    public interface IProcess : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// One process image can have several running instances, so ids come as a list.
        /// </summary>
        List<uint> ProcessIds { get; } 
        string Path { get; }  
        ProcessStatus Status { get; set; }
        bool CanBeBlackListed { get; }
        bool CanBlock { get; }
        bool CanDelete { get; }
        bool CanTrust { get; }
        bool IsCritical { get; }
    }

    /// <summary>
    /// Ties list commands to their targets, white for trust and black for block.
    /// </summary>
    public interface IProcessListViewModel : System.ComponentModel.INotifyPropertyChanged, ICleanup
    {
        /// <summary>
        /// Update process containers
        /// </summary>
        RelayCommand UpdateProcessList { get;  }

        /// <summary>
        /// Add TRUSTED process from dialog
        /// </summary>
        RelayCommand<string> AddProcessCommand { get; }

        /// <summary>
        /// Block PROCESS process and add to BLACK list with new content
        /// </summary>
        RelayCommand<IProcess> BlockProcessCommand { get; }

        /// <summary>
        /// Trust PROCESS and add ti WHITE list with new content
        /// </summary>
        RelayCommand<IProcess> TrustProcessCommand { get; }

        /// <summary>
        /// Delete selected processes
        /// </summary>
        RelayCommand<IProcess> DeleteProcessCommand { get; }


        ObservableCollection<IProcess> Processes { get; }

        /// <summary>
        /// Tells whether any process is listed, so the view can show an empty state.
        /// </summary>
        bool HasManagedProcesses { get; }
    }

    /// <summary>
    /// Suspicious is for watched processes in neither the white nor the black list.
    /// </summary>
    public enum ProcessStatus
    {
        Trusted,
        Blocked,
        Suspicious
    }
}

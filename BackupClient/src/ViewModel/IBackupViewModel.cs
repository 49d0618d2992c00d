using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.ComponentModel;
using Utils;

namespace BackupClient.ViewModel
{
    /// <summary>
    /// The backup as the service last reported it, while polling is on; the commands act on the
    /// service. CreateBackupCommand and UpdateSourceCommand take the full list of source paths.
    /// </summary>
    public interface IBackupViewModel : INotifyPropertyChanged, ICleanup
    {
        bool IsPollingOn { get; }
        BackupState BackupControlState { get; }
        BackupProgressData BackupProgressInfo { get; }
        BackupCompletedData BackupCompleteInfo { get; }
        ObservableConcurrentDictionary<MemoryDataType, MemoryDataElement> MemoryData { get; }
        ulong DataSize { get; }
        List<string> BackupSources { get; }

        RelayCommand StartPollCommand { get; }
        RelayCommand StopPollCommand { get; }
        RelayCommand<List<string>> CreateBackupCommand { get; }
        RelayCommand<List<string>> UpdateSourceCommand { get; }
        RelayCommand RunNowCommand { get; }
        RelayCommand StopCommand { get; }
    }
}

/*
 * Presents a fixed backup snapshot: polling on, progress at zero in the backing-up stage, and a
 * completed-backup record with a file count and an error. It also reports a NotCreated state and
 * six memory categories whose sizes DataSize adds up. All six commands return null, and
 * BackupSources is never assigned, so it reads as null.
 */
using System;
using System.Collections.Generic;
using BackupClient;
using BackupClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Utils;

namespace ARPTray.DesignData
{
    public class BackupViewModel : ViewModelBase, IBackupViewModel
    {
        
        public bool IsPollingOn { get; } = true; 

        public BackupProgressData BackupProgressInfo { get; } = new BackupProgressData
        {
            ProgressPercent = 0,
            ProgressStage = BackupProgressStage.BackingUp,
        };

        /// <summary>
        /// LastSucceededDate is taken from the clock when the instance is built, so it sits ten
        /// hours before construction time, not before the moment it is read.
        /// </summary>
        public BackupCompletedData BackupCompleteInfo { get; } = new BackupCompletedData
        {
            LastSucceededDate = DateTime.Now - new TimeSpan(10,0,0),
            TotalFilesCount = 150,
            LastError = new ErrorData("backupFailed", "action: backup. Code: 127. Message: internal error")
        }; 

        #region Constructors

        

        public BackupViewModel()
        {  
        }

        #endregion
        #region Commands

        public RelayCommand StartPollCommand => null;
        public RelayCommand StopPollCommand => null;
        public RelayCommand<List<string>> CreateBackupCommand => null;
        public RelayCommand<List<string>> UpdateSourceCommand => null;
        public RelayCommand RunNowCommand => null;
        public RelayCommand StopCommand => null;
        #endregion


        public BackupState BackupControlState { get; } = BackupState.NotCreated;

        /// <summary>
        /// Six keyed entries, one per category listed; only Pictures has Highlited set.
        /// </summary>
        public ObservableConcurrentDictionary<MemoryDataType, MemoryDataElement> MemoryData { get; } = new ObservableConcurrentDictionary<MemoryDataType, MemoryDataElement>()
        {
            { MemoryDataType.System, new MemoryDataElement() { Highlited = false, Size = 1024*100 } },
            { MemoryDataType.Other, new MemoryDataElement() { Highlited = false, Size = 1024*1024*100} },
            { MemoryDataType.Pictures, new MemoryDataElement() { Highlited = true, Size = 1024*200} },
            {MemoryDataType.Free, new MemoryDataElement(){Highlited = false, Size = 1024*1024*2} },
            { MemoryDataType.Documents, new MemoryDataElement() { Highlited = false, Size = 1024*50} },
            { MemoryDataType.Videos, new MemoryDataElement() { Highlited = false, Size = 1024*1024*10} }
        };
        /// <summary>
        /// Recomputed on every read by adding up the Size of all entries, so an empty dictionary
        /// gives 0. With the values above: 102400 + 104857600 + 204800 + 2097152 + 51200 + 10485760
        /// = 117798912.
        /// </summary>
        public ulong DataSize
        {
            get
            {
                ulong size = 0;
                foreach (var val in MemoryData)
                {
                    size += val.Value.Size;
                }
                return size;
            }
        }

        public List<string> BackupSources { get; }

    }
}

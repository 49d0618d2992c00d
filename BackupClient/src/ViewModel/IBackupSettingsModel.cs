/*
 * Contract for the settings view model: it raises property-change notifications, supports MVVM
 * Light cleanup, and exposes an observable BackupSelection collection with commands that add,
 * remove, edit and stage sources.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BackupClient.ViewModel
{
    public interface IBackupSettingsModel : INotifyPropertyChanged, ICleanup
    {
        RelayCommand UpdateSourcesCommand { get; }
        RelayCommand<List<String>> AddSourceCommand { get; }
        RelayCommand<BackupSelection> RemoveSourceCommand { get; }
        /// <summary>
        /// The tuple pairs the selection being edited with a string.
        /// </summary>
        RelayCommand<Tuple<BackupSelection, String>> EditSourceCommand { get; }
        RelayCommand<List<String>> AddAndStageCommand { get; }
        RelayCommand StageUpdates { get; }
        ObservableCollection<BackupSelection> Sources { get; }
    }
}

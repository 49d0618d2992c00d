using BackupClient.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BackupClient.ViewModel
{
    /// <summary>
    /// The list of backup sources being edited: loaded from the service, changed by the commands
    /// and sent back to the service through the backup view model by StageUpdates.
    /// </summary>
    public class BackupSettingsModel : ViewModelBase, IBackupSettingsModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IBackupService _client;
        private readonly IBackupViewModel _backupViewModel;
        private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        private RelayCommand _updateSourcesCommand;
        private RelayCommand<List<String>> _addSourceCommand;
        private RelayCommand<BackupSelection> _removeSourceCommand;
        private RelayCommand<Tuple<BackupSelection, String>> _editSourceCommand;
        private RelayCommand<List<String>> _addAndStageCommand;
        private RelayCommand _stageUpdates;

        public BackupSettingsModel(IBackupService client, IBackupViewModel backupViewModel)
        {
            _client = client;
            _backupViewModel = backupViewModel;
        }

        public override void Cleanup()
        {
            _cancellationToken.Cancel();
            base.Cleanup();
        }

        public ObservableCollection<BackupSelection> Sources { get; } = new ObservableCollection<BackupSelection>();

        public RelayCommand UpdateSourcesCommand => _updateSourcesCommand ?? (_updateSourcesCommand = new RelayCommand(
            async () => await LoadSources()));

        /// <summary>
        /// Adds the paths that are not in the list yet; a path that is a file becomes a File
        /// selection, any other a Folder.
        /// </summary>
        public RelayCommand<List<String>> AddSourceCommand => _addSourceCommand ?? (_addSourceCommand = new RelayCommand<List<String>>(paths =>
        {
            foreach (var path in paths.Where(path => Sources.All(source => !string.Equals(source.Path, path, StringComparison.OrdinalIgnoreCase))).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                Sources.Add(CreateSelection(path));
            }
        }));

        public RelayCommand<BackupSelection> RemoveSourceCommand => _removeSourceCommand ?? (_removeSourceCommand = new RelayCommand<BackupSelection>(
            selection => Sources.Remove(selection)));

        /// <summary>
        /// Replaces the selection (Item1) by one for the new path (Item2) at the same place.
        /// </summary>
        public RelayCommand<Tuple<BackupSelection, String>> EditSourceCommand => _editSourceCommand ?? (_editSourceCommand = new RelayCommand<Tuple<BackupSelection, String>>(edit =>
        {
            var index = Sources.IndexOf(edit.Item1);
            if (index >= 0)
            {
                Sources[index] = CreateSelection(edit.Item2);
            }
        }));

        /// <summary>
        /// Reloads the sources first, so that the paths are added to what the service holds.
        /// </summary>
        public RelayCommand<List<String>> AddAndStageCommand => _addAndStageCommand ?? (_addAndStageCommand = new RelayCommand<List<String>>(async paths =>
        {
            await LoadSources();
            AddSourceCommand.Execute(paths);
            StageUpdates.Execute(null);
        }));

        /// <summary>
        /// The first sources create the backup and run it; later ones only replace the sources.
        /// </summary>
        public RelayCommand StageUpdates => _stageUpdates ?? (_stageUpdates = new RelayCommand(() =>
        {
            var paths = Sources.Select(source => source.Path).ToList();
            if (_backupViewModel.BackupControlState == BackupState.NotCreated)
            {
                _backupViewModel.CreateBackupCommand.Execute(paths);
            }
            else
            {
                _backupViewModel.UpdateSourceCommand.Execute(paths);
            }
        }));

        private static BackupSelection CreateSelection(string path)
        {
            return new BackupSelection { Path = path, Type = File.Exists(path) ? BackupSelectionType.File : BackupSelectionType.Folder };
        }

        /// <summary>
        /// Keeps the list as it is when the service does not answer.
        /// </summary>
        private async Task LoadSources()
        {
            try
            {
                var data = await _client.GetBackup(_cancellationToken.Token);
                if (data?.Sources == null)
                {
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Sources.Clear();
                    foreach (var source in data.Sources)
                    {
                        Sources.Add(source);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(LoadSources)} throws: {ex.Message}");
            }
        }
    }
}

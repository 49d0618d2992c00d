/*
 * Drives the backup screen. StartPollCommand starts a poll loop on its own
 * CancellationTokenSource, and StopPollCommand cancels it. The loop fetches BackupData and hands
 * each answer, or null, to SetBackupData. The commands send their requests through Request, which
 * uses _cancellationToken. Cleanup cancels both tokens. The _running flag remembers whether the
 * last answer showed a run in progress, so the start and end messages are sent once per run.
 */
using BackupClient.REST;
using BackupClient.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Utils;

namespace BackupClient.ViewModel
{
    /// <summary>
    /// Polls the backup service once a second while polling is on and shows its answer; every
    /// bound-property change runs on the UI dispatcher. A BackupStateMessage is sent when a run
    /// starts and when it ends.
    /// </summary>
    public class BackupViewModel : ViewModelBase, IBackupViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Delay in milliseconds between polls.
        /// </summary>
        private const int PollingTimeout = 1000;
        private readonly IBackupService _client;
        private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        /// <summary>
        /// A new source is made on each start; a cancelled one is not reused.
        /// </summary>
        private CancellationTokenSource _pollingToken;
        /// <summary>
        /// Starts false, so the first answer with state Progress sends Started.
        /// </summary>
        private bool _running;

        private bool _isPollingOn;
        /// <summary>
        /// Stays Loading until the first poll answer arrives.
        /// </summary>
        private BackupState _backupControlState = BackupState.Loading;
        private BackupProgressData _backupProgressInfo;
        private BackupCompletedData _backupCompleteInfo;
        private ulong _dataSize;
        private List<string> _backupSources;
        private RelayCommand _startPollCommand;
        private RelayCommand _stopPollCommand;
        private RelayCommand<List<string>> _createBackupCommand;
        private RelayCommand<List<string>> _updateSourceCommand;
        private RelayCommand _runNowCommand;
        private RelayCommand _stopCommand;

        public BackupViewModel(IBackupService client)
        {
            _client = client;
        }

        public override void Cleanup()
        {
            _pollingToken?.Cancel();
            _cancellationToken.Cancel();
            base.Cleanup();
        }

        /// <summary>
        /// True only for an existing folder or file on a local fixed drive.
        /// </summary>
        public static bool IsPathValidForBackup(string path)
        {
            try
            {
                // GetFullPath resolves a relative path against the current directory before its
                // root is taken; a path on an existing removable or CD drive gives false because
                // its DriveType is not Fixed.
                return (Directory.Exists(path) || File.Exists(path)) &&
                       new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).DriveType == DriveType.Fixed;
            }
            catch (ArgumentException)
            {
                // A network path (\\server\share) has no drive.
                return false;
            }
        }

        public bool IsPollingOn
        {
            get { return _isPollingOn; }
            private set { Set(ref _isPollingOn, value); }
        }

        public BackupState BackupControlState
        {
            get { return _backupControlState; }
            private set { Set(ref _backupControlState, value); }
        }

        public BackupProgressData BackupProgressInfo
        {
            get { return _backupProgressInfo; }
            private set { Set(ref _backupProgressInfo, value); }
        }

        public BackupCompletedData BackupCompleteInfo
        {
            get { return _backupCompleteInfo; }
            private set { Set(ref _backupCompleteInfo, value); }
        }

        public ObservableConcurrentDictionary<MemoryDataType, MemoryDataElement> MemoryData { get; } = new ObservableConcurrentDictionary<MemoryDataType, MemoryDataElement>();

        public ulong DataSize
        {
            get { return _dataSize; }
            private set { Set(ref _dataSize, value); }
        }

        public List<string> BackupSources
        {
            get { return _backupSources; }
            private set { Set(ref _backupSources, value); }
        }

        public RelayCommand StartPollCommand => _startPollCommand ?? (_startPollCommand = new RelayCommand(() =>
        {
            // Sign-in may report its state more than once; only one poll loop runs.
            if (IsPollingOn)
            {
                return;
            }

            // The flag is set before the loop starts, so a second call made right away already
            // returns early.
            IsPollingOn = true;
            _pollingToken = new CancellationTokenSource();
            var token = _pollingToken.Token;
            // PollingTask is async, so StartNew returns once the loop reaches its first await; the
            // loop's task is not kept or awaited here.
            Task.Factory.StartNew(() => PollingTask(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }));

        public RelayCommand StopPollCommand => _stopPollCommand ?? (_stopPollCommand = new RelayCommand(() =>
        {
            // The loop stops at its next check or Delay; an answer it has already fetched may
            // still be shown once.
            _pollingToken?.Cancel();
            IsPollingOn = false;
        }));

        /// <summary>
        /// Sets the sources and runs the first backup.
        /// </summary>
        public RelayCommand<List<string>> CreateBackupCommand => _createBackupCommand ?? (_createBackupCommand = new RelayCommand<List<string>>(
            sources => Request(nameof(CreateBackupCommand), token => _client.SetBackup(sources, token), _client.RunBackup)));

        /// <summary>
        /// Only replaces the sources; no run is started.
        /// </summary>
        public RelayCommand<List<string>> UpdateSourceCommand => _updateSourceCommand ?? (_updateSourceCommand = new RelayCommand<List<string>>(
            sources => Request(nameof(UpdateSourceCommand), token => _client.SetBackup(sources, token))));

        public RelayCommand RunNowCommand => _runNowCommand ?? (_runNowCommand = new RelayCommand(
            () => Request(nameof(RunNowCommand), _client.RunBackup)));

        public RelayCommand StopCommand => _stopCommand ?? (_stopCommand = new RelayCommand(
            () => Request(nameof(StopCommand), _client.StopBackup)));

        /// <summary>
        /// Sends the requests in turn and stops at the first that fails; the next poll shows the
        /// outcome.
        /// </summary>
        private async void Request(string command, params Func<CancellationToken, Task<bool>>[] requests)
        {
            try
            {
                foreach (var request in requests)
                {
                    // All requests use _cancellationToken, so after Cleanup they throw and are
                    // logged by the catch below.
                    if (!await request(_cancellationToken.Token))
                    {
                        Logger.Warn($"{command} failed");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{command} throws: {ex.Message}");
            }
        }

        private async Task PollingTask(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Stays null when GetBackup throws, so the failure is shown as no answer.
                BackupData data = null;
                try
                {
                    data = await _client.GetBackup(token);
                }
                catch (Exception ex)
                {
                    // Only a cancellation from this loop's own token ends it quietly. An
                    // HttpClient timeout also throws TaskCanceledException, but with another
                    // token, so it is logged and shown as no answer.
                    var exCanceled = ex as TaskCanceledException;
                    if (exCanceled != null && exCanceled.CancellationToken == token)
                    {
                        // Goes back to the while check, which now sees the cancellation and leaves
                        // the loop without touching the UI.
                        continue;
                    }

                    Logger.Debug($"{nameof(PollingTask)} throws: {ex.Message}");
                }

                // Invoke waits until the UI thread has applied the answer, so answers are applied
                // one at a time and in order.
                Application.Current.Dispatcher.Invoke(() => SetBackupData(data));

                // Once the token is cancelled, Delay throws TaskCanceledException, which ends the
                // loop's task as cancelled.
                await Task.Delay(PollingTimeout, token);
            }
        }

        /// <summary>
        /// No answer (the service is unreachable or failed) shows NotDefined and keeps the rest.
        /// </summary>
        private void SetBackupData(BackupData data)
        {
            // _running is left as it was, so a run that was in progress sends no Finished message
            // until a real answer comes.
            if (data == null)
            {
                BackupControlState = BackupState.NotDefined;
                return;
            }

            // These come from the JSON as they are and may be null when the service leaves them
            // out.
            BackupProgressInfo = data.Progress;
            BackupCompleteInfo = data.LastBackup;
            DataSize = data.TotalSize;

            // Set compares list references, so a new list would always raise a change; the
            // contents are compared in order instead. ["a","b"] against ["b","a"] counts as a
            // change.
            var sources = data.Sources?.Select(source => source.Path).ToList() ?? new List<string>();
            if (BackupSources == null || !BackupSources.SequenceEqual(sources))
            {
                BackupSources = sources;
            }

            // Kinds missing from this answer are not removed from MemoryData and keep their last
            // size.
            if (data.Sizes != null)
            {
                foreach (var size in data.Sizes)
                {
                    // Each change resets the bound chart, so only changed sizes are set.
                    if (!MemoryData.Any(element => element.Key == size.Key && element.Value.Size == size.Value))
                    {
                        // For example, a kind already held at 100 that arrives at 100 is skipped;
                        // one that arrives at 120 gets a new element.
                        MemoryData[size.Key] = new MemoryDataElement { Size = size.Value };
                    }
                }
            }

            // The state is set after the other properties, so a handler reacting to it already
            // sees this answer's progress, sizes and sources.
            BackupControlState = data.State;

            // When _running is false and the state is Progress, the flag flips and Started is
            // sent. Later Progress answers send nothing. The first answer with any other state
            // flips it back and sends Finished.
            if ((data.State == BackupState.Progress) != _running)
            {
                _running = !_running;
                Messenger.Default.Send(new BackupStateMessage(_running ? BackupStateMessageType.Started : BackupStateMessageType.Finished));
            }
        }
    }
}

/*
 * Keeps a list of processes in step with three service-side image lists (black, white and
 * watched), and offers commands that move a path between the black and white lists. Each command
 * that changes a list awaits its remove and add calls on IActiveProtectionService, then runs
 * UpdateProcessList. That command fetches all three lists and reconciles the Processes collection
 * on the dispatcher thread. Blocking a critical process sends a CriticalProcessNotification on the
 * default messenger, and a CriticalProcessConfirmation received there runs the private block
 * command. All service calls share one cancellation source, which Cleanup cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using NLog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;
using System.ComponentModel;
using System.Windows;

namespace ActiveProtectionClient.ViewModel
{
    public class ProcessListViewModel : ViewModelBase, IProcessListViewModel, INotifyPropertyChanged
    {
        private readonly IActiveProtectionService _client;

        /// <summary>
        /// One source serves every command, so cancelling it affects all service calls in flight
        /// and every later one. A cancelled source stays cancelled, so commands run after Cleanup
        /// fail into their catch blocks.
        /// </summary>
        private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ProcessListViewModel(IActiveProtectionService client)
        {
            _client = client;
            // A confirmation skips the IsCritical check in BlockProcessCommand and blocks the
            // process directly, so confirmed critical processes are not sent back for
            // confirmation.
            Messenger.Default.Register<CriticalProcessConfirmation>(this, n => BlockProcessCommandInternal.Execute(n.Process));
        }

        public override void Cleanup()
        {
            // This runs before base.Cleanup so pending awaits see the cancellation while the view
            // model is torn down.
            _cancellationToken.Cancel();

            base.Cleanup();
        }

        private RelayCommand _updateProcessList;
        public RelayCommand UpdateProcessList
        {
            get
            {
                // RelayCommand takes a plain Action, so the async lambda runs as async void.
                // Execute returns at the first await, and callers can't wait for the refresh to
                // finish.
                return _updateProcessList ?? (_updateProcessList = new RelayCommand(
                async () =>
                {
                    try
                    {
                        var sw = new Stopwatch();
                        sw.Start();
                        // The three fetches run one after another. If any of them throws,
                        // including on cancellation, the catch logs it and the collection is left
                        // untouched.
                        var black = await _client.GetProcessImages(ProcessImageListType.Black, _cancellationToken.Token);
                        var white = await _client.GetProcessImages(ProcessImageListType.White, _cancellationToken.Token);
                        var watched = await _client.GetProcessImages(ProcessImageListType.Watched, _cancellationToken.Token);
                        // Invoke runs the reconciliation synchronously on the WPF dispatcher,
                        // because ObservableCollection change events must be raised on the UI
                        // thread. The logged elapsed time therefore includes the collection
                        // update.
                        Application.Current.Dispatcher.Invoke(() => UpdateObservableCollection(black, white, watched));
                        sw.Stop();
                        Logger.Trace($"Process list updated: Elapsed={sw.ElapsedMilliseconds}ms");
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Update process list failed: {e}");
                    }
                }));
            }
        }

        private RelayCommand<string> _addProcessCommand;
        public RelayCommand<string> AddProcessCommand
        {
            get
            {
                return _addProcessCommand ?? (_addProcessCommand = new RelayCommand<string>(
                        async path =>
                        {
                            try
                            {
                                var sw = new Stopwatch();
                                sw.Start();
                                // Removing from the black list comes first. If it throws, the add
                                // to the white list is skipped, but the refresh below still runs,
                                // so the list shows what the service holds.
                                await _client.RemoveProcessImages(new List<string> {path}, ProcessImageListType.Black,
                                    _cancellationToken.Token);
                                await _client.AddProcessImages(new List<string> {path}, ProcessImageListType.White,
                                    _cancellationToken.Token);
                                sw.Stop();
                                Logger.Trace($"Process '{path}' added, Elapsed={sw.ElapsedMilliseconds}ms");
                            }
                            catch (Exception e)
                            {
                                Logger.Error($"Add process '{path}' failed: {e}");
                            }
                            // This runs after success or failure alike, so the list is always
                            // refreshed from the service.
                            UpdateProcessList.Execute(null);
                        }));
            }
        }

        private RelayCommand<IProcess> _blockProcessCommand;
        public RelayCommand<IProcess> BlockProcessCommand
        {
            get
            {
                return _blockProcessCommand ?? (_blockProcessCommand = new RelayCommand<IProcess>(
                e =>
                {
                    // Only concrete Process rows are handled. Null or any other IProcess
                    // implementation is ignored without a message.
                    var p = e as Process;
                    if (p == null)
                        return;
                    // Critical processes are not blocked here. The notification hands the decision
                    // to a messenger subscriber, and blocking resumes only through the
                    // confirmation registered in the constructor.
                    if (p.IsCritical)
                        Messenger.Default.Send(new CriticalProcessNotification(e));
                    else
                        BlockProcessCommandInternal.Execute(p);
                }));
            }
        }

        private RelayCommand<IProcess> _blockProcessCommandInternal;
        private RelayCommand<IProcess> BlockProcessCommandInternal
        {
            get
            {
                return _blockProcessCommandInternal ?? (_blockProcessCommandInternal = new RelayCommand<IProcess>(
                    async e =>
                    {
                        var process = e as Process;
                        if (process == null)
                            return;
                        try
                        {
                            var sw = new Stopwatch();
                            sw.Start();
                            // This mirrors AddProcessCommand in reverse: the path leaves the white
                            // list before joining the black one, and a failed remove skips the
                            // add.
                            await _client.RemoveProcessImages(new List<string> {e.Path}, ProcessImageListType.White,
                                _cancellationToken.Token);
                            await _client.AddProcessImages(new List<string> {e.Path}, ProcessImageListType.Black,
                                _cancellationToken.Token);
                            sw.Stop();
                            Logger.Trace($"Process '{process.Path}' blocked, Elapsed={sw.ElapsedMilliseconds}ms");
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Block process '{process.Path}' failed: {ex}");
                        }
                        UpdateProcessList.Execute(null);
                    }));
            }
        }

        private RelayCommand<IProcess> _trustProcessCommand;
        public RelayCommand<IProcess> TrustProcessCommand
        {
            get
            {
                return _trustProcessCommand ?? (_trustProcessCommand = new RelayCommand<IProcess>(
                    async e =>
                    {
                        var process = e as Process;
                        if (process == null)
                            return;
                        try
                        {
                            var sw = new Stopwatch();
                            sw.Start();
                            // Does the same as AddProcessCommand, but takes a row instead of a
                            // path string.
                            await _client.RemoveProcessImages(new List<string> {e.Path}, ProcessImageListType.Black,
                                _cancellationToken.Token);
                            await _client.AddProcessImages(new List<string> {e.Path}, ProcessImageListType.White,
                                _cancellationToken.Token);
                            sw.Stop();
                            Logger.Trace($"Process '{process.Path}' trusted, Elapsed={sw.ElapsedMilliseconds}ms");
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Trust process '{process.Path}' failed: {ex}");
                        }
                        UpdateProcessList.Execute(null);
                    }));
            }
        }


        private RelayCommand<IProcess> _deleteProcessCommand;
        public RelayCommand<IProcess> DeleteProcessCommand
        {
            get
            {
                return _deleteProcessCommand ?? (_deleteProcessCommand = new RelayCommand<IProcess>(
                    async e =>
                    {
                        var process = e as Process;
                        if (process == null)
                            return;
                        try
                        {
                            var sw = new Stopwatch();
                            sw.Start();
                            // A Trusted row is removed from the white list. Every other status,
                            // Blocked or Suspicious, is removed from the black list.
                            var list = e.Status == ProcessStatus.Trusted
                                ? ProcessImageListType.White
                                : ProcessImageListType.Black;
                            await _client.RemoveProcessImages(new List<string> {e.Path}, list, _cancellationToken.Token);
                            sw.Stop();
                            Logger.Trace($"Process '{process.Path}' deleted from lists, Elapsed={sw.ElapsedMilliseconds}ms");
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Delete process '{process.Path}' failed: {ex}");
                        }
                        UpdateProcessList.Execute(null);
                    }));
            }
        }

        private void UpdateObservableCollection(IReadOnlyList<ProcessImage> black, IReadOnlyList<ProcessImage> white,
            IReadOnlyList<ProcessImage> watched)
        {
            // Rows to drop are gathered here and removed after the loop, since removing from
            // Processes while the foreach enumerates it would throw.
            Collection<IProcess> deletedCollection = new Collection<IProcess>();
            foreach (var process in Processes)
            {
                // A Suspicious row is matched only against the watched list. Its status never
                // changes here, and it is dropped once its path leaves that list.
                if (process.Status == ProcessStatus.Suspicious)
                {
                    var changed = watched.Where(newProcess => process.Path == newProcess.Path).ToList();
                    if (changed.Any())
                    {
                        Logger.Trace($"Update changed {process.Path}");
                        ((Process) Processes[Processes.IndexOf(process)]).Set(changed.First(), ProcessStatus.Suspicious);
                    }
                    else
                    {
                        Logger.Error($"Update added {process.Path}");
                        deletedCollection.Add(process);
                    }
                }
                else
                {
                    // For a managed row, the black list takes precedence. A Trusted row whose path
                    // now appears in both lists becomes Blocked, and one found in neither list is
                    // dropped.
                    var inBlack = black.Where(newProcess => newProcess.Path == process.Path).ToList();
                    var inWhite = white.Where(newProcess => newProcess.Path == process.Path).ToList();
                    Action<ProcessImage, ProcessStatus> action = (image, newType) =>
                    {
                        Logger.Trace($"Update changed type {process.Status}->{newType} {process.Path} {process.ProcessIds}");
                        ((Process) Processes[Processes.IndexOf(process)]).Set(image, newType);
                    };

                    if (inBlack.Any())
                    {
                        action(inBlack.First(), ProcessStatus.Blocked);
                    }
                    else if (inWhite.Any())
                    {
                        action(inWhite.First(), ProcessStatus.Trusted);
                    }
                    else
                    {
                        deletedCollection.Add(process);
                    }
                }
            }
            foreach (var deleted in deletedCollection)
            {
                Logger.Trace($"Update deleted {deleted.Path}");
                Processes.Remove(deleted);
            }

            // Where is evaluated lazily and the Any check re-scans Processes for each image. For
            // example, a black list holding "a" twice yields one Blocked row: the second "a" sees
            // the row the first one added.
            foreach (var image in black.Where(image => Processes.Count == 0 || !Processes.Any(process => process.Status == ProcessStatus.Blocked && process.Path == image.Path)))
            {
                var newProcess = new Process();
                newProcess.Set(image, ProcessStatus.Blocked);
                Logger.Trace($"Update added blacklist {image.Path}");
                Processes.Add(newProcess);
            }
            // A path also in the black list already has its Blocked row, so it gets no Trusted one.
            foreach (var image in white.Where(image => Processes.Count == 0 || !Processes.Any(process => process.Status != ProcessStatus.Suspicious && process.Path == image.Path)))
            {
                var newProcess = new Process();
                newProcess.Set(image, ProcessStatus.Trusted);
                Logger.Trace($"Update added whitelist {image.Path}");
                Processes.Add(newProcess);
            }
            // Watched paths are checked only against Suspicious rows, so one path can show both a
            // managed row and a Suspicious row.
            foreach (var image in watched.Where(image => Processes.Count == 0 || !Processes.Any(process => process.Status == ProcessStatus.Suspicious && process.Path == image.Path)))
            {
                var newProcess = new Process();
                newProcess.Set(image, ProcessStatus.Suspicious);
                Logger.Trace($"Update added suspitious {image.Path}");
                Processes.Add(newProcess);
            }

            // True when at least one Blocked or Trusted row exists. Suspicious rows alone leave it
            // false.
            HasManagedProcesses = Processes.Any(process => process.Status != ProcessStatus.Suspicious);
        }

        private ObservableCollection<IProcess> _processes;
        public ObservableCollection<IProcess> Processes
        {
            // The collection is created on first access and never replaced, so rows are updated in
            // place and anything bound to it keeps the same instance.
            get { return _processes ?? (_processes = new ObservableCollection<IProcess>()); }
        }

        private bool _hasManagedProcesses;
        public bool HasManagedProcesses
        {
            get
            {
                return _hasManagedProcesses;
            }
            private set
            {
                // ViewModelBase.Set raises PropertyChanged only when the value actually changes.
                Set(ref _hasManagedProcesses, value);
            }
        }
    }
}

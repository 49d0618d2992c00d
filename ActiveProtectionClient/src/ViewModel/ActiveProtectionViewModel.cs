/*
 * Polls a protection service once per second on a long-running background task and mirrors its
 * settings, alerts and statistics into bindable WPF properties, with commands to switch protection
 * on and off. Each poll first checks a heartbeat; failed heartbeats start a disconnect timer that,
 * after more than 90 seconds, clears the graph and shows the state as Unavailable. A good
 * heartbeat leads to fetching settings, then alerts, then graph data, in that order, and all
 * changes to bound properties and collections are pushed onto the UI dispatcher. Settings
 * determines State, which in turn drives IsActive and the commands' CanExecute. Cleanup cancels
 * the one token shared by polling and every service request.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using ActiveProtectionClient.REST;
using NLog;
using System;
using System.Windows;
using ActiveProtectionClient.Service;

namespace ActiveProtectionClient.ViewModel
{
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight;

    public class ActiveProtectionViewModel : ViewModelBase, IActiveProtectionViewModel
    {
        /// <summary>
        /// Service used for every REST call, also handed to each AlertViewModel created from a
        /// process alert.
        /// </summary>
        private readonly IActiveProtectionService _client;
        /// <summary>
        /// Single token source shared by the polling loop, alert deletion and the enable/disable
        /// requests; cancelled only in Cleanup.
        /// </summary>
        private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        /// <summary>
        /// Pause between polls, in milliseconds.
        /// </summary>
        private const int PolingTimeout = 1000;
        /// <summary>
        /// Number of statistics points requested per poll, also used as the graph collection's
        /// capacity.
        /// </summary>
        private const int GraphDataCount = 120;
        /// <summary>
        /// Seconds of continuous heartbeat failure before the view switches to Unavailable.
        /// </summary>
        private const int DisconnectTimeout = 90;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Time of the first failed heartbeat in the current run of failures; DateTime.MinValue
        /// means no failure is pending.
        /// </summary>
        private DateTime _pollErrorTime;
        /// <summary>
        /// Blocks overlapping enable/disable requests; read by both commands' CanExecute.
        /// </summary>
        private bool _changeSettingsInProgress;
        private RelayCommand _turnOnCommand;
        private RelayCommand _turnOffCommand;

        private ActiveProtectionState _state;
        private ActiveProtectionClient.REST.Settings _settings;
        private ObservableCollection<IAlertViewModel> _alerts;
        private ObservableCollection<ISelfDefenceAlertViewModel> _selfDefenceAlerts;
        private ProtectionDataCollection _graphData;
        private GraphData _lastValue;

        /// <summary>
        /// Polling starts at once, and State stays NotDefined until the first settings arrive.
        /// </summary>
        public ActiveProtectionViewModel(IActiveProtectionService client) : base()
        {
            _client = client;
            _state = ActiveProtectionState.NotDefined;

            Task.Factory.StartNew(() => PollingTask(_cancellationToken.Token),
                _cancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Cancelling makes the loop stop at its next check or pending await, before each alert
        /// view model is cleaned up and base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            _cancellationToken.Cancel();
            foreach (var alert in Alerts)
            {
                alert.Cleanup();
            }

            base.Cleanup();
        }

        private async Task PollingTask(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Starts false so a heartbeat that throws is treated the same as a negative one.
                bool heartBit = false;

                try
                {
                    // check that desktop client is running and communicate with REST service
                    heartBit = await _client.GetHeartbeat(token);
                }
                catch(Exception ex)
                {
                    heartBit = false;

                    Logger.Debug($"ActiveProtection heartbeat throwed: {ex.Message}");
                }

                if(!heartBit)
                {
                    // Only the first failure is stored, so elapsed time covers the whole outage: a
                    // first failure at t followed by a still-failing poll at t+91 s gives 91 > 90,
                    // which means Unavailable.
                    if(_pollErrorTime == DateTime.MinValue)
                    {
                        _pollErrorTime = DateTime.Now;
                    }

                    // Check disconnect timeout
                    var elapsed = DateTime.Now - _pollErrorTime;
                    if(elapsed.TotalSeconds > DisconnectTimeout)
                    {
                        // Runs on the UI thread because the graph and State are bound, and repeats
                        // on every failed poll once the timeout has passed.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Clear graph data
                            ClearGraphData();

                            // Change state
                            State = ActiveProtectionState.Unavailable;
                        });
                    }
                }
                else
                {
                    try
                    {
                        // Settings is assigned on the UI thread because its setter changes State
                        // and may clear the graph.
                        var settings = await _client.GetSettings(token);

                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            Settings = settings;
                        });

                        var alerts = await _client.GetAlerts(token);

                        // If ProcessAlerts throws, including a failed delete, the graph fetch
                        // below is skipped for this poll and the error is logged by the catch.
                        await ProcessAlerts(alerts);

                        var graphData = await _client.GetGraphs(GraphDataCount, token);

                        SetGraphData(graphData);

                        // Reached only when every request in this branch succeeded; errors here
                        // are logged but never start the disconnect timer.
                        _pollErrorTime = DateTime.MinValue;
                    }
                    catch (Exception ex)
                    {  
                        var exCanceled = ex as TaskCanceledException;
                        // Only cancellation from this loop's own token is treated as shutdown;
                        // continue skips the delay and the loop condition then ends polling.
                        if(exCanceled != null && exCanceled.CancellationToken == token)
                        {
                            Logger.Debug($"ActiveProtection polling task canceled: {ex.Message}");

                            continue;
                        }

                        Logger.Error($"{nameof(PollingTask)} throws: {ex.Message}");
                    }
                }

                // REST requests occurs every 1 second
                await Task.Delay(PolingTimeout, token);
            }
        }

        /// <summary>
        /// Sorts one poll's alerts: process alerts go into Alerts, MBR alerts become self-defence
        /// entries, and every other kind is queued for deletion on the service. A null list leaves
        /// both collections unchanged.
        /// </summary>
        private async Task ProcessAlerts(IReadOnlyCollection<REST.Alert> alerts)
        {
            if (alerts == null)
            {
                return;
            }

            var processAlerts = new List<ProcessAlert>();
            var mbrProtectionAlerts = new List<MbrProtectionAlert>();
            var alertsToDelete = new List<Alert>();

            foreach (var alert in alerts)
            {
                switch (alert)
                {
                    case ProcessAlert processAlert:
                        processAlerts.Add(processAlert);
                        break;
                    case REST.SelfDefense _:
                        alertsToDelete.Add(alert);
                        break;
                    case MbrProtectionAlert mbrProtectionAlert:
                        // Removes duplicates by path, both inside this batch and against existing
                        // MbrProtection entries. For example, two alerts for the same path in one
                        // poll add one entry, but both are still deleted.
                        if (!mbrProtectionAlerts.Any(otherAlert => otherAlert.Path == mbrProtectionAlert.Path) &&
                            !SelfDefenceAlerts.Any(otherAlert =>
                                otherAlert.ProcessName == mbrProtectionAlert.Path &&
                                otherAlert.Type == SelfDefenceType.MbrProtection))
                        {
                            mbrProtectionAlerts.Add(mbrProtectionAlert);
                        }

                        // Deleted whether or not a view entry was added, so the service does not
                        // send it again.
                        alertsToDelete.Add(alert);
                        break;
                    default:
                        alertsToDelete.Add(alert);
                        break;
                }
            }

            // Every collection change below happens on the UI thread because Alerts and
            // SelfDefenceAlerts are bound.
            Application.Current.Dispatcher.Invoke(() =>
            {
                processAlerts.ForEach(alert =>
                {
                    // Matching by Id keeps repeated polls from adding duplicates of an alert that
                    // is already shown.
                    if (Alerts.All(existingAlert => existingAlert.Id != alert.Id))
                    {
                        Alerts.Add(new AlertViewModel(_client, alert));

                        Logger.Info($"Alert added: Id: {alert.Id}");
                    }
                });

                mbrProtectionAlerts.ForEach(alert =>
                {
                    if (SelfDefenceAlerts.All(existingAlert => existingAlert.Id != alert.Id))
                    {
                        Logger.Debug($"SelfDefence alert added: Id: {alert.Id}");

                        SelfDefenceAlerts.Add(new SelfDefenceAlertViewModel(this)
                        {
                            Id = alert.Id,
                            Type = SelfDefenceType.MbrProtection,
                            ProcessName = alert.Path
                        });
                    }
                });

                // Delete not presented alerts
                foreach (var alert in Alerts.Where(alert => alerts.All(existing => alert.Id != existing.Id)).ToList())
                {
                    // Any alert view model whose Id is no longer in the incoming list, including
                    // alerts queued for deletion, is cleaned up and removed; ToList takes a
                    // snapshot so removing items does not disturb the enumeration.
                    Logger.Info( $"Alert not presented in service and be removed: Id: {alert.Id}");

                    alert.Cleanup();
                    Alerts.Remove(alert);
                }
            });

            // Deletions run one after another, after the UI update, using the shared token.
            foreach (var alertToDelete in alertsToDelete)
            {
                if (alertToDelete == null)
                {
                    continue;
                }

                switch (alertToDelete)
                {
                    // Self-defence alerts are logged with their event type, process and affected
                    // path.
                    case REST.SelfDefense selfDefenceAlert:
                        Logger.Debug(
                            $"Delete selfDefence alert Id:{selfDefenceAlert.Id} Type:{selfDefenceAlert.EventType} ProcessName:{selfDefenceAlert.ProcessName} AffectedPath:{selfDefenceAlert.AffectedPath}");
                        break;
                    default:
                        Logger.Debug($"Delete alert Id:{alertToDelete.Id} Type:{alertToDelete.Type}");
                        break;
                }
                await _client.DeleteAlert(alertToDelete.Id, _cancellationToken.Token);
            }
        }

        /// <summary>
        /// Each real change makes both commands re-check CanExecute, so their buttons are disabled
        /// while a request is in flight.
        /// </summary>
        private bool ChangeSettingsInProgress
        {
            get { return _changeSettingsInProgress; }

            set
            {
                if(_changeSettingsInProgress == value)
                {
                    return;
                }

                _changeSettingsInProgress = value;

                TurnOnCommand.RaiseCanExecuteChanged();
                TurnOffCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Created lazily. Errors are only logged, and State does not change here; it follows the
        /// next poll's settings. The command is available only when protection is not active and no
        /// request is pending.
        /// </summary>
        public RelayCommand TurnOnCommand
        {
            get
            {
                return _turnOnCommand ?? (_turnOnCommand = new RelayCommand(
                    async () =>
                    {
                        // Repeats the CanExecute check because an async command can be started
                        // again before the UI re-queries it.
                        if (ChangeSettingsInProgress)
                        {
                            return;
                        }

                        ChangeSettingsInProgress = true;

                        try
                        {
                            await _client.SetEnabled(true, _cancellationToken.Token);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error($"Failed to Turn on ActiveProtection: {ex}");
                        }

                        // Reset after success or failure so the commands become available again.
                        ChangeSettingsInProgress = false;
                    },
                    () => { return (!ChangeSettingsInProgress && !IsActive); }));
            }
        }

        /// <summary>
        /// Mirror of TurnOnCommand that sends false and is available only while protection is
        /// active.
        /// </summary>
        public RelayCommand TurnOffCommand
        {
            get
            {
                return _turnOffCommand ?? (_turnOffCommand = new RelayCommand(
                    async () =>
                    {
                        if (ChangeSettingsInProgress)
                        {
                            return;
                        }

                        ChangeSettingsInProgress = true;

                        try
                        {
                            await _client.SetEnabled(false, _cancellationToken.Token);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Failed to Turn off ActiveProtection: {ex}");
                        }

                        ChangeSettingsInProgress = false;
                    },
                    () => { return (!ChangeSettingsInProgress && IsActive); }));
            }
        }

        public ActiveProtectionState State
        {
            get
            {
                return _state;
            }

            private set
            {
                // Set returns true only on an actual change, and only then are IsActive and both
                // commands refreshed.
                if(Set(ref _state, value))
                {
                    RaisePropertyChanged(() => IsActive);

                    TurnOnCommand.RaiseCanExecuteChanged();
                    TurnOffCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// True only for Enabled; NotDefined, Disabled and Unavailable all count as inactive.
        /// </summary>
        public bool IsActive => _state == ActiveProtectionState.Enabled;

        public ActiveProtectionClient.REST.Settings Settings
        {
            get
            {
                return _settings;
            }

            private set
            {
                if (_settings == value)
                {
                    return;
                }

                // Each new value recomputes State, and any result other than Enabled empties the
                // graph.
                _settings = value;

                // Null settings count as Disabled.
                State = _settings != null && _settings.SessionEnabled
                    ? ActiveProtectionState.Enabled
                    : ActiveProtectionState.Disabled;

                if(State != ActiveProtectionState.Enabled)
                {
                    ClearGraphData();
                }

                RaisePropertyChanged(() => Settings);
            }
        }

        public ObservableCollection<IAlertViewModel> Alerts
        {
            get
            {
                // Created on first access so the getter never returns null.
                return _alerts ?? (_alerts = new ObservableCollection<IAlertViewModel>());
            }
        }

        public ObservableCollection<ISelfDefenceAlertViewModel> SelfDefenceAlerts
        {
            get
            {
                return _selfDefenceAlerts ?? (_selfDefenceAlerts = new ObservableCollection<ISelfDefenceAlertViewModel>());
            }
        }

        public ProtectionDataCollection ProtectionGraph
        {
            get
            {                
                // Created on first access with a capacity of GraphDataCount points.
                return _graphData ?? (_graphData = new ProtectionDataCollection(GraphDataCount));
            }
        }

        #region Graph data
        /// <summary>
        /// Callers run this on the UI thread, through the dispatcher or the Settings setter.
        /// </summary>
        void ClearGraphData()
        {
            ProtectionGraph.Clear();
            RaisePropertyChanged(() => ProtectionGraph);
        }

        /// <summary>
        /// Updates the graph in place by index: positions past the current count are appended, and
        /// existing points are replaced only when unequal, to limit change notifications. For
        /// example, with 118 points held and 120 received, indices 0–117 are compared and 118–119
        /// are added. Null data changes no points.
        /// </summary>
        private void SetGraphData(IReadOnlyList<StatisticsData> data)
        {
            // Update graph on UI thraed only!
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (data != null)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        // AlertReceived is true when the sample lists at least one alert id.
                        var graphData = new GraphData
                        {
                            TotalProcesses = data[i].TotalProcesses,
                            WatchedProcesses = data[i].WatchedProcesses,
                            AlertReceived = (data[i].AlertIds != null && data[i].AlertIds.Count > 0)
                        };

                        if (i >= ProtectionGraph.Count)
                        {
                            ProtectionGraph.Add(graphData);
                        }
                        else
                        {
                            // Update dat only if values is different
                            var currentValue = ProtectionGraph[i];
                            if (!currentValue.Equals(graphData))
                            {
                                ProtectionGraph[i] = graphData;
                            }
                        }
                    }
                }

                // Null when the graph is empty.
                LastValue = ProtectionGraph.LastOrDefault();
                RaisePropertyChanged(() => ProtectionGraph);
            });
        }

        public GraphData LastValue
        {
            get { return _lastValue; }
            private set
            {
                _lastValue = value; 
                // Notification is raised on every assignment, even when the value is the same.
                RaisePropertyChanged(()=> LastValue);
            }
        }

        #endregion
    }
}

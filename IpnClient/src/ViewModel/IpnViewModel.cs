/*
 * Polls the service on a background loop and mirrors the returned campaigns into an observable
 * list on the UI thread, choosing the first one as the campaign to show. The constructor starts
 * the loop, which waits a configured first delay, then the normal interval between polls, or a
 * shorter one when the server answers that the list is not ready. Restarting cancels the current
 * loop's token and starts a new loop. A campaign the user deletes triggers an immediate restart
 * through its callback, and Cleanup cancels the loop.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IpnClient.Properties;
using IpnClient.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using IpnClient.REST;

namespace IpnClient.ViewModel
{
    public class IpnViewModel : ViewModelBase, IIpnViewModel
    {
        /// <summary>
        /// Replaced on every start; each running loop holds only the token taken from its own
        /// source.
        /// </summary>
        CancellationTokenSource _cancellationToken;
        private readonly IIpnService _client;
        private Task _pollingTask;
        ObservableCollection<ICompaign> _compaigns;
        ICompaign _currentCompaign;
        IpnSettings _settings;
        RelayCommand<bool> _restartPollingCommand;

        public IpnViewModel(IpnSettings settings)
        {
            _settings = settings;
            // This same service instance is passed to each Compaign created, for its delete call.
            _client = new IpnService();
            
            // Normal start, so the first request waits FirstPollTimeout.
            StartPolling(false);
        }

        public override void Cleanup()
        {
            // Cancels the token of the latest start; the loop's delays and requests observe that
            // token, so the loop ends at its next await or check.
            _cancellationToken.Cancel();
        }

        public ObservableCollection<ICompaign> Compaigns => _compaigns ?? (_compaigns = new ObservableCollection<ICompaign>());

        void SetCompaigns(IReadOnlyList<IpnCompaign> data)
        {
            // Invoke blocks the polling thread until the UI thread has applied all changes, so the
            // bound collection is changed only on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (data == null)
                {
                    Compaigns.Clear();
                    return;
                }

                // Removals are gathered first because removing from Compaigns while enumerating it
                // would throw.
                var forDel = new Collection<ICompaign>();

                foreach (var elem in Compaigns)
                {
                    // remove from compaigns
                    var exists = data.Where(x => x.Id == elem.Id).ToList();
                    if (exists.Any())
                    {
                        // Matching is by Id. If the server sends the same Id twice, the first
                        // entry updates the item and the add step below adds neither entry.
                        var data_elem = exists.First();
                        // Only Compaign instances are updated in place; other ICompaign types keep
                        // their old fields. These setters raise no change notification, so all of
                        // the item's properties are announced afterwards.
                        var item = elem as Compaign;
                        if (item != null)
                        {
                            item.Title = data_elem.Title;
                            item.Text = data_elem.Text;
                            item.ButtonText = data_elem.ButtonText;
                            item.Url = data_elem.Url;
                            item.Icon = GetIconTypeFromIndex(data_elem.Icon);
                            item.RaisePropertyChanged(string.Empty);
                        }
                    }
                    else
                    {
                        forDel.Add(elem);
                    }
                }

                // Adds server items whose Id is not shown yet; entries marked for removal still
                // count here, which is harmless since their Ids are absent from data.
                // A deleted campaign polls again at once, so the next notice or none is shown.
                foreach (var add in data.Where(x => Compaigns.All(comp => comp.Id != x.Id)))
                {
                    // DontDeleteCampaigns is read when the item is created, so a later change to
                    // Settings does not reach items already shown.
                    Compaigns.Add(new Compaign(_client, _settings.DontDeleteCampaigns, () => RestartPollingCommand.Execute(true)) { Id = add.Id, Title = add.Title, Text = add.Text, ButtonText = add.ButtonText, Url = add.Url, Icon = GetIconTypeFromIndex(add.Icon) });
                }

                // Removal runs last. For shown Ids 5 and 7 and server Ids 7 and 9, the list goes
                // from 5,7 to 5,7,9 to 7,9, and 7 becomes current; an empty server list leaves
                // nothing, and current becomes null.
                foreach (var elem in forDel)
                {
                    Compaigns.Remove(elem);
                }

                // current compaign
                CurrentCompaign = Compaigns.FirstOrDefault();
            });
        }

        public ICompaign CurrentCompaign
        {
            get => _currentCompaign;
            // Set only from SetCompaigns, on the UI thread, and it raises PropertyChanged for the
            // view.
            private set => Set(ref _currentCompaign, value);
        }

        public IpnSettings Settings
        {
            get => _settings;
            set
            {
                // The loop reads Settings on each poll, so a new value is used from the next
                // request on.
                Set(ref _settings, value);
            }
        }

        async Task PollingTask(bool fastStart, CancellationToken token)
        {
            // fastStart skips the first delay; a restart after a delete passes true.
            if (!fastStart)
            { 
                await Task.Delay(IpnClient.Properties.Settings.Default.FirstPollTimeout, token);
            }

            // Exits once the token is cancelled; a cancellation that lands during one of the
            // delays throws out of the method instead.
            while (!token.IsCancellationRequested)
            {
                bool shortPoll = false;
                try
                {
                    // The reply, even a null one, replaces the shown list; an exception skips
                    // SetCompaigns and keeps the old list.
                    SetCompaigns(await _client.GetIpnCampaigns(Settings, token));
                }
                catch (IpnNotReadyException)
                {
                    shortPoll = true;
                }
                catch (TaskCanceledException)
                {
                    // Skips the delay so the while check sees the cancellation and the loop ends.
                    continue;
                }
                catch (Exception) // other unexpected exception is logged by LoggingHandler
                {
                }

                // ShortPollingTimeout after a 202, and PollingTimeout otherwise, including after
                // other errors.
                await Task.Delay(shortPoll ? IpnClient.Properties.Settings.Default.ShortPollingTimeout : IpnClient.Properties.Settings.Default.PollingTimeout, token);
            }
        }

        private void StopPolling()
        {
            _cancellationToken?.Cancel();
        }

        private void StartPolling(bool fastStart)
        {
            _cancellationToken = new CancellationTokenSource();
            // Each loop keeps the token of its own start, so a restart's new source does not
            // keep the old loop going.
            var token = _cancellationToken.Token;
            // The token given to StartNew only stops the start if it is already cancelled; the
            // loop itself watches the same token.
            _pollingTask = Task.Factory.StartNew(() => PollingTask(fastStart, token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public RelayCommand<bool> RestartPollingCommand
            => _restartPollingCommand
            ?? (_restartPollingCommand = new RelayCommand<bool>(
                fastStart =>
                {
                    // Cancels the current loop before StartPolling replaces _cancellationToken,
                    // because after that the old source can no longer be reached.
                    StopPolling();
                    _pollingTask?.Wait();
                    StartPolling(fastStart);
                }));

        /// <summary>
        /// Maps the server's icon number to IpnIcon: 0 and 1 both give Logo, 2 to 4 match the enum
        /// values, and any other number gives None, so 7 gives None.
        /// </summary>
        private IpnIcon GetIconTypeFromIndex(int iconIndex)
        {
            switch (iconIndex)
            {
                case 0: return IpnIcon.Logo;
                case 1: return IpnIcon.Logo;
                case 2: return IpnIcon.Education;
                case 3: return IpnIcon.Ransomware;
                case 4: return IpnIcon.Sale;
                default:
                    return IpnIcon.None;
            }
        }
    }
}

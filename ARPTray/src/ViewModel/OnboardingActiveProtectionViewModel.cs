/*
 * Gives the onboarding tutorial a fixed active protection view model that never contacts the
 * protection service. It reports protection as enabled and active. It hands out a prebuilt
 * protection graph and that graph's final point. It returns null for both commands, the settings
 * object and both alert collections. OnboardingViewModel creates one as its ActiveProtection, so
 * tutorial views bound to the IActiveProtectionViewModel surface show a steady protected picture.
 * The graph samples live in one static list built before the first instance, so every instance
 * hands out the same collection object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ActiveProtectionClient.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    /// <summary>
    /// Every member is expression-bodied or get-only, and nothing here raises PropertyChanged, so a
    /// bound view sees the same values for the whole life of the object. Code that expects to act
    /// on the service, change the protection state or watch alerts finds null instead of a working
    /// object. Such code must be given a real implementation rather than this one.
    /// </summary>
    public class OnboardingActiveProtectionViewModel : ViewModelBase, IActiveProtectionViewModel
    {
        /// <summary>
        /// No turn-on command is supplied and the getter returns null on every read. A control
        /// bound here therefore has no command to run, and the tutorial's protection state cannot
        /// be changed from the view.
        /// </summary>
        public RelayCommand TurnOnCommand => null;

        /// <summary>
        /// Null for the same reason as TurnOnCommand, so State and IsActive stay at their pinned
        /// values whatever the user clicks.
        /// </summary>
        public RelayCommand TurnOffCommand => null;

        /// <summary>
        /// Pinned to Enabled so the tutorial always shows the protected state, whatever the real
        /// service is doing.
        /// </summary>
        public ActiveProtectionState State => ActiveProtectionState.Enabled;

        /// <summary>
        /// Kept consistent with State, which is always Enabled here.
        /// </summary>
        public bool IsActive => true;

        /// <summary>
        /// No settings object exists here, so a binding path that goes through Settings resolves to
        /// nothing. Code that dereferences it directly throws NullReferenceException.
        /// </summary>
        public ActiveProtectionClient.REST.Settings Settings => null;

        /// <summary>
        /// Null rather than an empty collection. Code that subscribes to CollectionChanged needs a
        /// real collection, as the TrayAlertViewModel constructor does for both Alerts and
        /// SelfDefenceAlerts, so this object must stay within the onboarding views.
        /// </summary>
        public ObservableCollection<IAlertViewModel> Alerts => null;

        /// <summary>
        /// Null like Alerts, so no self-defence alert can be raised or listed while the tutorial
        /// uses this object.
        /// </summary>
        public ObservableCollection<ISelfDefenceAlertViewModel> SelfDefenceAlerts => null;

        /// <summary>
        /// Returns the shared static Col, which is set before this instance initializer runs even
        /// though Col is declared further down, so the property is never null. Any change made to
        /// that object through one view model would show in every instance. The list runs in flat
        /// stretches: watched counts of 0, 4, 8, 12 and 13 against totals between 32 and 53.
        /// Exactly one sample has AlertReceived set: the zero-watched point right after the
        /// 12-of-37 point.
        /// </summary>
        public ProtectionDataCollection ProtectionGraph { get; } = Col;

        /// <summary>
        /// Computed once per instance at construction with Enumerable.Last, which takes the last
        /// item the collection enumerates. The list passed in ends with WatchedProcesses 13,
        /// TotalProcesses 51 and no alert. The value is never recomputed, and Last would throw
        /// InvalidOperationException if the collection were empty.
        /// </summary>
        public GraphData LastValue { get; } = Col.Last();

        // Static so the sample graph data is built only once
        private static readonly ProtectionDataCollection Col = new ProtectionDataCollection(
            new List<GraphData>
            {
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 4, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 50, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 44, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 53, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 53, AlertReceived = false},
                new GraphData() {WatchedProcesses = 12, TotalProcesses = 53, AlertReceived = false},
                new GraphData() {WatchedProcesses = 12, TotalProcesses = 53, AlertReceived = false},
                new GraphData() {WatchedProcesses = 12, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = true},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 37, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 38, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 41, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 41, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 41, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 41, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 36, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 36, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 36, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 36, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 36, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 36, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 32, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 32, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 32, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 0, TotalProcesses = 43, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 8, TotalProcesses = 47, AlertReceived = false},
                new GraphData() {WatchedProcesses = 13, TotalProcesses = 51, AlertReceived = false},
                new GraphData() {WatchedProcesses = 13, TotalProcesses = 51, AlertReceived = false},
                new GraphData() {WatchedProcesses = 13, TotalProcesses = 51, AlertReceived = false},
                new GraphData() {WatchedProcesses = 13, TotalProcesses = 51, AlertReceived = false}
            });
    }
}

/*
 * Shows tray windows for the two alert queues of an active protection view model, one window at a
 * time. On every change to either queue, the head of each becomes the current Alert and
 * SelfDefenceAlert, and a current item that left its queue is cleared. Clearing hides that item's
 * window and calls ShowNextAlert, where a threat alert takes precedence over a self-defence alert.
 * All window work goes through the UI dispatcher. Windows are built lazily and reused, except the
 * affected files view, which is rebuilt after it closes.
 */
using System.Windows;
using ActiveProtectionClient.ViewModel;
using ARPTray.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using Utils;

namespace ARPTray.ViewModel
{
    public class TrayAlertViewModel : ViewModelBase, ITrayAlertViewModel
    {
        private readonly IActiveProtectionViewModel _apViewModel;

        private IAlertViewModel _alert;
        private AlertWindow _alertView;
        private AffectedFilesView _affectedFilesView;

        private ISelfDefenceAlertViewModel _selfDefenceAlert;
        private SelfDefenceAlertWindow _selfDefenceAlertView;

        private RelayCommand _viewAffectedFilesCommand;
        private RelayCommand _openSettingsCommand;

        public TrayAlertViewModel(IActiveProtectionViewModel apViewModel)
        {
            _apViewModel = apViewModel;

            _apViewModel.Alerts.CollectionChanged += (_, args) => AlertsCollectionChanged();
            _apViewModel.SelfDefenceAlerts.CollectionChanged += (_, args) => AlertsCollectionChanged();

            // Picks up alerts that were already queued before the handlers were attached.
            AlertsCollectionChanged();
        }

        private void ShowNextAlert()
        {
            if (Alert != null)
            {
                // A self-defence window already shown gives way, and comes back once the threat
                // alert is cleared.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _selfDefenceAlertView?.Hide();
                    AlertView.Show();
                });
            }
            else if (SelfDefenceAlert != null)
            {
                Application.Current.Dispatcher.Invoke(() => SelfDefenceAlertView.Show());
            }
        }

        private void AlertsCollectionChanged()
        {
            // Only the head item is shown; later items wait until it is removed and a change event
            // fires.
            if (_apViewModel.Alerts.Count > 0)
            {
                Alert = _apViewModel.Alerts[0];
            }

            if (_apViewModel.SelfDefenceAlerts.Count > 0)
            {
                SelfDefenceAlert = _apViewModel.SelfDefenceAlerts[0];
            }

            if (SelfDefenceAlert != null && !_apViewModel.SelfDefenceAlerts.Contains(SelfDefenceAlert))
            {
                SelfDefenceAlert = null;
            }

            // A non-empty queue always replaces the current item with its head first, so these
            // checks clear an item only when its queue is empty. Example: with Alerts [A] and
            // SelfDefenceAlerts [S], removing A keeps Alert as A until here. Then Alert becomes
            // null, the threat window hides, and ShowNextAlert brings up S.
            if (Alert != null && !_apViewModel.Alerts.Contains(Alert))
            {
                Alert = null;
            }

            // This also runs when nothing was cleared, so a newly arrived head alert gets its
            // window shown.
            ShowNextAlert();
        }

        public IAlertViewModel Alert
        {
            get { return _alert; }

            private set
            {
                if (_alert != value)
                {
                    // The window is hidden before the field changes and before PropertyChanged is
                    // raised. Closing the affected files view also clears its field through the
                    // Closed handler, so the next alert gets a fresh one.
                    if (value == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _affectedFilesView?.Close();
                            _alertView?.Hide();
                        });
                    }

                    _alert = value;
                    RaisePropertyChanged(() => Alert);

                    if (_alert == null)
                    {
                        ShowNextAlert();
                    }
                }
            }
        }

        /// <summary>
        /// This class hides this window but never closes it, so one instance is reused; the window
        /// reads Alert and the commands from this view model through DataContext.
        /// </summary>
        private AlertWindow AlertView => _alertView ?? (_alertView = new AlertWindow()
        {
            ShowActivated = true,
            DataContext = this
        });

        public AffectedFilesView AffectedFilesView
        {
            get 
            {
                if (_affectedFilesView != null)
                    return _affectedFilesView;

                _affectedFilesView = new AffectedFilesView()
                {
                    ShowActivated = true
                };

                // A closed WPF window cannot be shown again, so clearing the field on Closed makes
                // the next access build a new window.
                _affectedFilesView.Closed += (sender, args) => _affectedFilesView = null;

                return _affectedFilesView;
            }
        }

        public ISelfDefenceAlertViewModel SelfDefenceAlert
        {
            get { return _selfDefenceAlert; }

            private set
            {
                if (_selfDefenceAlert != value)
                {
                    if (value == null)
                    {
                        Application.Current.Dispatcher.Invoke(() => _selfDefenceAlertView?.Hide());
                    }

                    _selfDefenceAlert = value;
                    RaisePropertyChanged(() => SelfDefenceAlert);

                    if (_selfDefenceAlert == null)
                    {
                        ShowNextAlert();
                    }
                }
            }
        }

        private SelfDefenceAlertWindow SelfDefenceAlertView => _selfDefenceAlertView ?? (_selfDefenceAlertView = new SelfDefenceAlertWindow()
        {
            ShowActivated = true,
            DataContext = this
        });

        public RelayCommand ViewAffectedFilesCommand => _viewAffectedFilesCommand ?? (_viewAffectedFilesCommand = new RelayCommand(() =>
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                AffectedFilesView.Show();
                // Both lines go through the getter, which returns the same instance as long as the
                // window is not closed between them.
                AffectedFilesView.BringToForeground();
            });
        }));

        public RelayCommand OpenSettingsCommand => _openSettingsCommand ?? (_openSettingsCommand = new RelayCommand(() =>
        {
            // Brings the main window forward first, then runs the main window model's
            // ProcessNavigateCommand with a null parameter.
            SimpleIoc.Default.GetInstance<MainWindow>().BringToForeground();
            SimpleIoc.Default.GetInstance<IMainWindowModel>().ProcessNavigateCommand.Execute(null);
        }));
    }
}

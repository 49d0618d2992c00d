/*
 * Holds one self-defence alert's id, type, process name and affected path for binding, with
 * setters open only inside the assembly. Each setter stores the value and raises PropertyChanged
 * only when it differs; strings compare by value. OkCommand dismisses the alert by removing this
 * instance from the owning model's SelfDefenceAlerts collection.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NLog;

namespace ActiveProtectionClient.ViewModel
{
    class SelfDefenceAlertViewModel : ViewModelBase, ISelfDefenceAlertViewModel
    {
        private readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IActiveProtectionViewModel _model;
        /// <summary>
        /// The model is kept only so that OkCommand can remove this alert from its collection.
        /// </summary>
        public SelfDefenceAlertViewModel(IActiveProtectionViewModel model)
        {
            _model = model;

		}

        
        private int _id;
        public int Id
        {
            get { return _id; }
            internal set
            {
                if (value != _id)
                {
                    _id = value;
                    RaisePropertyChanged(() => Id);
                }
            }
        }

        private SelfDefenceType _type;
        public SelfDefenceType Type
        {
            get { return _type; }
            internal set
            {
                if (value != _type)
                {
                    _type = value;
                    RaisePropertyChanged(() => Type);
                }
            }
        }

        private string _processName;
        public string ProcessName
        {
            get { return _processName; }
            internal set
            {
                if (value != _processName)
                {
                    _processName = value;
                    RaisePropertyChanged(() => ProcessName);
                }
            }
        }

        private string _affectedPath;
        public string AffectedPath
        {
            get { return _affectedPath; }
            internal set
            {
                if (value != _affectedPath)
                {
                    _affectedPath = value;
                    RaisePropertyChanged(() => AffectedPath);
                }
            }
        }

        private RelayCommand _okCommand;
        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            Logger.Debug($"SelfDefence alert removed: {Id}");
            // Removal is by reference to this instance, and nothing is sent to the service here.
            _model.SelfDefenceAlerts.Remove(this);
        }));
    }
}

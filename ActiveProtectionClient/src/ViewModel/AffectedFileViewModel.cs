/*
 * Wraps a REST AffectedFile so its path and restore status can be bound in WPF; the setters write
 * through to the wrapped object and raise change notifications only when the value differs.
 */
using ActiveProtectionClient.REST;
using GalaSoft.MvvmLight;

namespace ActiveProtectionClient.ViewModel
{
    public class AffectedFileViewModel : ViewModelBase
    {
        private readonly AffectedFile _data;

        /// <summary>
        /// data must not be null, because every property reads through it.
        /// </summary>
        public AffectedFileViewModel(AffectedFile data)
        {
            _data = data;
        }

        public string Path
        {
            get
            {
                return _data.Path;
            }

            set
            {
                if(_data.Path != value)
                {
                    _data.Path = value;

                    RaisePropertyChanged(()=>Path);
                }
            }
        }

        public RestoreStatus Status
        {
            get { return _data.Status; }
            set
            {
                if(_data.Status != value)
                {
                    _data.Status = value;

                    RaisePropertyChanged(()=>Status);
                }
            }
        }
    }
}

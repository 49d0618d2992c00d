/*
 * Bindable model of one monitored process, filled from a service ProcessImage snapshot and a
 * status supplied separately. CanDelete, CanTrust and CanBlock are worked out from Status, and
 * CanBlock also from CanBeBlackListed, so the setters raise notifications for these flags whenever
 * their inputs change. Set is the only outside way to update the members with private setters.
 */
using System.Collections.Generic;
using ActiveProtectionClient.REST;
using GalaSoft.MvvmLight;

namespace ActiveProtectionClient.ViewModel
{
    public class Process : ViewModelBase, IProcess
    {
        private List<uint> _processIds;
        private ProcessStatus _status;
        /// <summary>
        /// Both flags are true until the first Set call copies the real values.
        /// </summary>
        private bool _canBeBlackListed = true;
        private bool _isCritical = true;

        /// <summary>
        /// Plain auto-property, so changing Path raises no change notification.
        /// </summary>
        public string Path { get; set; }

        public List<uint> ProcessIds
        { 
            get
            {
                return _processIds;
            }
            private set
            {
                Set(ref _processIds, value);
            }
        }

        public ProcessStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if(Set(ref _status, value))
                {
                    RaisePropertyChanged(() => Status);
                    RaisePropertyChanged(() => CanDelete);
                    RaisePropertyChanged(() => CanTrust);
                    RaisePropertyChanged(() => CanBlock);
                }
            }
        }

        public bool CanBeBlackListed
        {
            get{ return _canBeBlackListed; }
            private set
            {
                // CanBlock is derived from this flag as well as from Status.
                if (Set(ref _canBeBlackListed, value))
                {
                    RaisePropertyChanged(() => CanBlock);
                }
            }
        }

        public bool IsCritical
        {
            get { return _isCritical; }
            private set { Set(ref _isCritical, value); }
        }

        public bool CanDelete
        {
            get
            {
                // Disallowed only while the process is Suspicious.
                return Status != ProcessStatus.Suspicious;
            }
        }

        public bool CanTrust
        {
            get
            {
                // Disallowed only when the process is already Trusted.
                return Status != ProcessStatus.Trusted;
            }
        }

        public bool CanBlock
        {
            get
            {
                // For example, a Trusted process with CanBeBlackListed false gives false, and so
                // does any Blocked process.
                return Status != ProcessStatus.Blocked && CanBeBlackListed;
            }
        }

        /// <summary>
        /// Copies a service snapshot; CanBlock is raised when either Status or CanBeBlackListed
        /// changes.
        /// </summary>
        public void Set(ProcessImage process, ProcessStatus status)
        {
            ProcessIds = process.ProcessIds;
            Path = process.Path;
            Status = status;
            IsCritical = process.IsCritical;
            CanBeBlackListed = process.CanBeBlackListed;
        }
    }
}

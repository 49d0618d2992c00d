/*
 * Holds one process entry's path, status and permission flags as plain settable properties that
 * raise no change notification.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ActiveProtectionClient.ViewModel;

namespace ARPTray.DesignData
{
    public class Process : ViewModelBase,
        IProcess
    {
        /// <summary>
        /// Builds a new empty list on every read, so items added to the returned list are lost.
        /// </summary>
        public List<uint> ProcessIds { get { return new List<uint>(); } }

        public string Path { get; set; }

        public ProcessStatus Status { get; set; }

        public bool CanBeBlackListed { get; set; }
        public bool CanBlock { get; set; }
        public bool CanDelete { get; set; }
        public bool CanTrust { get; set; }

        public bool IsCritical { get; set; }
    }
}

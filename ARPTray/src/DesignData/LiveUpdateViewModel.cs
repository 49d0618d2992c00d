/*
 * Exposes an update package and three null commands for the live update contract, with no state of
 * its own.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using LiveUpdate.Model;
using LiveUpdate.ViewModel;
using NLog;

namespace ARPTray.DesignData
{
    public class LiveUpdateViewModel : ViewModelBase, ILiveUpdateViewModel
    {
        #region Constructors

        public LiveUpdateViewModel()
        {

        }

        #endregion

        #region ILiveUpdateViewModel implementation

        /// <summary>
        /// Expression-bodied, so every read builds a new UpdatePackageViewModel and two reads never
        /// return the same instance.
        /// </summary>
        public IUpdatePackageViewModel Package => new UpdatePackageViewModel();
        public RelayCommand<bool> RestartPollingCommand => null;
        public RelayCommand CheckLaterCommand => null;
        public RelayCommand DownloadAndInstallCommand => null;
        #endregion
    }
}

/*
 * Reports a fixed package version and a relative download Uri, creating new Version and Uri
 * objects on each read rather than holding state.
 */
using System;
using GalaSoft.MvvmLight;
using LiveUpdate.Model;
using LiveUpdate.ViewModel;

namespace ARPTray.DesignData
{
    public class UpdatePackageViewModel : ViewModelBase, IUpdatePackageViewModel
    {

        #region Constructors

        public UpdatePackageViewModel()
        {

        }


        #endregion

        #region Properties

        public Version Version{ get { return new  Version(1, 22, 333);}}
        public Uri DownloadUri { get { return new Uri(@"\Some\Relative\Uri\installer.exe", UriKind.Relative);  } }
        #endregion
    }
}

/*
 * Represents a campaign shown in the UI, with a delete command that asks the service to drop it
 * and then calls back its owner. IsDeleteCommandInProgress guards the command against reentry and
 * also drives its CanExecute. The server call is skipped when either the global DontDropCompaign
 * setting or this instance's dontDelete flag is set.
 */
using IpnClient.Properties;
using IpnClient.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using IpnClient.REST;

namespace IpnClient.ViewModel
{
    class Compaign : ViewModelBase, ICompaign
    {
        private readonly IIpnService _service;
        private readonly bool _dontDelete;
        private readonly Action _deleted;
        bool _isDeleteCommandInProgress;
        RelayCommand _deleteCommand;

        /// <param name="deleted">runs once the delete on the server has finished</param>
        public Compaign(IIpnService service, bool dontDelete, Action deleted)
        {
            _service = service;
            _dontDelete = dontDelete;
            _deleted = deleted;
        }

        public ulong Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string ButtonText { get; set; }
        public string Url { get; set; }
        public IpnIcon Icon { get; set; }

        public bool IsDeleteCommandInProgress
        {
            get
            {
                return _isDeleteCommandInProgress;
            }
            private set
            {
                // Set returns true only when the value actually changes, so CanExecute is queried
                // again once per real change.
                if (Set(ref _isDeleteCommandInProgress, value))
                {
                    DeleteCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand DeleteCommand
            => _deleteCommand
                ?? (_deleteCommand = new RelayCommand(
                    async () =>
                    {
                        // Checked again inside the action because Execute can be called directly
                        // without asking CanExecute first.
                        if (IsDeleteCommandInProgress)
                        {
                            return;
                        }

                        IsDeleteCommandInProgress = true;
                        // With deletion turned off, the command only toggles the flag: there is no
                        // server call and no callback, so the campaign stays listed.
                        if (!Settings.Default.DontDropCompaign && !_dontDelete)
                        { 
                            try
                            {
                                await _service.DeleteIpn(Id);
                                // Runs whenever DeleteIpn did not throw, so a false result from a
                                // rejected delete still triggers the callback.
                                _deleted();
                            }
                            catch (Exception) // logged by LoggingHandler; the campaign stays shown
                            {
                            }
                        }
                        // Always reached, because any exception from the delete is caught above.
                        IsDeleteCommandInProgress = false;
                    },
                    () => !IsDeleteCommandInProgress));
    }
}

/*
 * Backs the window for managing processes. The constructor subscribes to
 * CriticalProcessNotification on the default messenger. For each notification it asks a Yes/No
 * warning question naming the process file, with No as the default button. Only a Yes answer sends
 * a CriticalProcessConfirmation back for the same process. AddProcessCommand lets the user pick a
 * file and passes it to the registered IProcessListViewModel.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using ActiveProtectionClient.ViewModel;
using ARPTray.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using Utils;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ARPTray.ViewModel
{
    public class ProcessesWindowViewModel : ViewModelBase
    {
        private RelayCommand _addProcessCommand;

        public ProcessesWindowViewModel()
        {
            Messenger.Default.Register<CriticalProcessNotification>(this, m =>
            {
                var name = Path.GetFileName(m.Process.Path);

                if (MessageBox.Show(string.Format(Resources.ManageProcessesConfirmationDescription, name),
                                    string.Format(Resources.ManageProcessesConfirmationTitle, name),
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning,
                                    MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    Messenger.Default.Send(new CriticalProcessConfirmation(m.Process));
                }
            });
        }

        public RelayCommand AddProcessCommand => _addProcessCommand ?? (_addProcessCommand = new RelayCommand(() =>
        {
            // The filter parts fill both the label and the pattern. For example, an
            // ExecutablesFilter of "*.exe;*.com" gives the label "*.exe, *.com" and the pattern
            // "*.exe;*.com".
            var executableFilters = Settings.Default.ExecutablesFilter.Split(';');

            var filters = new[]
            {
                Tuple.Create(string.Format(Resources.ManageProcessesFileFilterExecutable, string.Join(", ", executableFilters)),
                String.Join(";", executableFilters)),

                Tuple.Create(string.Format(Resources.ManageProcessesFileFilterAll, Settings.Default.AllFilesFilter),
                Settings.Default.AllFilesFilter)
            };

            var dlg = new OpenFileDialogEx()
            {
                Title = Resources.AddApplicationDialogTitle,
                OkButtonTitle = Resources.AddApplicationDialogButtonTitle,
                Filter = filters,
                InitialFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
            };

            // The Count check keeps First from throwing on an empty selection. Only the first
            // selected item is added, even if several were chosen.
            if (dlg.ShowDialog() == DialogResult.OK &&
                dlg.SelectedItems.Count() > 0)
            {
                SimpleIoc.Default.GetInstance<IProcessListViewModel>().AddProcessCommand.Execute(dlg.SelectedItems.First());
            }
        }));
    }
}

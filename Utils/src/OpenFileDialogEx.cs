/*
 * Puts the Windows Forms folder and file dialogs behind one set of properties. ShowDialog chooses
 * a dialog from PickFolders and copies the relevant properties onto it. The chosen paths are left
 * in SelectedItems, and the dialog it created is kept so Dispose can release it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// A file or folder picker on the Windows Forms dialogs. They have no counterpart for
    /// OkButtonTitle, nor for Multiselect and Title when PickFolders is set.
    /// </summary>
    public class OpenFileDialogEx : IDisposable
    {
        private CommonDialog _dialog;

        public bool PickFolders { get; set; }
        public bool Multiselect { get; set; }
        public string InitialFolder { get; set; }
        public string Title { get; set; }
        public string OkButtonTitle { get; set; }
        /// <summary>
        /// Each pair is a description and a pattern. For example, ("Text", "*.txt") and ("All",
        /// "*.*") are joined into "Text|*.txt|All|*.*".
        /// </summary>
        public Tuple<string, string>[] Filter { get; set; }
        public IEnumerable<string> SelectedItems { get; private set; } = Enumerable.Empty<string>();

        public DialogResult ShowDialog()
        {
            DialogResult result;
            if (PickFolders)
            {
                var folderDialog = new FolderBrowserDialog { SelectedPath = InitialFolder ?? string.Empty };
                _dialog = folderDialog;
                result = folderDialog.ShowDialog();
                // The folder dialog yields a single path.
                SelectedItems = new[] { folderDialog.SelectedPath };
            }
            else
            {
                var fileDialog = new OpenFileDialog
                {
                    Multiselect = Multiselect,
                    InitialDirectory = InitialFolder ?? string.Empty,
                    Title = Title ?? string.Empty,
                    Filter = Filter == null ? string.Empty : string.Join("|", Filter.Select(f => $"{f.Item1}|{f.Item2}"))
                };
                _dialog = fileDialog;
                result = fileDialog.ShowDialog();
                // FileNames holds full paths and contains a single entry when Multiselect is off.
                SelectedItems = fileDialog.FileNames;
            }

            // Any result other than OK, such as Cancel, empties SelectedItems. Callers therefore
            // see no paths from a cancelled dialog.
            if (result != DialogResult.OK)
            {
                SelectedItems = Enumerable.Empty<string>();
            }

            return result;
        }

        public void Dispose()
        {
            _dialog?.Dispose();
        }
    }
}

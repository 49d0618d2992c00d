using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using ARPTray.ViewModel.Interfaces;
using BackupClient.ViewModel;

namespace ARPTray.View
{
    /// <summary>
    /// Hands what is dropped on a page to its IDroppable DataContext: the paths that can be backed
    /// up go to EndDrop; when none can, the drop panel is hidden and SelectedPathForbidden gets the
    /// rejected ones.
    /// </summary>
    public class DropBehavior : Behavior<FrameworkElement>
    {
        private IDroppable Target => AssociatedObject.DataContext as IDroppable;

        protected override void OnAttached()
        {
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += (s, e) => Target?.DragEnter();
            AssociatedObject.DragLeave += (s, e) => Target?.DragLeave();
            AssociatedObject.Drop += (s, e) => Drop(e.Data.GetData(DataFormats.FileDrop) as string[] ?? new string[0]);
        }

        private void Drop(string[] paths)
        {
            var target = Target;
            if (target == null)
            {
                return;
            }

            var valid = paths.Where(BackupViewModel.IsPathValidForBackup).ToList();
            if (valid.Count > 0)
            {
                target.EndDrop(valid);
                return;
            }

            target.DragLeave();
            if (paths.Length > 0)
            {
                target.SelectedPathForbidden(paths.ToList());
            }
        }
    }
}

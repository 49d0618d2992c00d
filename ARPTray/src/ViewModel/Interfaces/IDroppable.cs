using System.Collections.Generic;

namespace ARPTray.ViewModel.Interfaces
{
    /// <summary>
    /// A view model that takes folders dropped on its view.
    /// </summary>
    public interface IDroppable
    {
        void DragEnter();

        void DragLeave();

        void EndDrop(List<string> paths);

        void SelectedPathForbidden(List<string> paths);
    }
}

using System.Windows.Controls;

namespace ARPTray.Services
{
    /// <summary>
    /// Shows the main window's pages in its frame, each page registered once under a key.
    /// </summary>
    public interface IMainWindowNavigationService
    {
        string CurrentPageKey { get; }

        void Initialize(Frame frame);

        void Configure(string key, Page page);

        void NavigateTo(string pageKey);
    }
}

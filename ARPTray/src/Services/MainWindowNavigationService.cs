using System.Collections.Generic;
using System.Windows.Controls;

namespace ARPTray.Services
{
    public class MainWindowNavigationService : IMainWindowNavigationService
    {
        private readonly Dictionary<string, Page> _pages = new Dictionary<string, Page>();
        private Frame _frame;

        public string CurrentPageKey { get; private set; }

        public void Initialize(Frame frame)
        {
            _frame = frame;
        }

        public void Configure(string key, Page page)
        {
            _pages[key] = page;
        }

        /// <summary>
        /// The same page instance is shown each time. Navigation runs on the frame's thread, since
        /// state changes that navigate can arrive from polling threads.
        /// </summary>
        public void NavigateTo(string pageKey)
        {
            _frame.Dispatcher.Invoke(() => _frame.Navigate(_pages[pageKey]));
            CurrentPageKey = pageKey;
        }
    }
}

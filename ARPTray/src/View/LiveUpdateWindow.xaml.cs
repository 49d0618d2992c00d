/*
 * Code-behind for a window that pins itself to the bottom-right corner of the work area.
 */
using System.Windows;

namespace ARPTray.View
{
    /// <summary>
    /// Interaction logic for LiveUpdateWindow.xaml
    /// </summary>
    public partial class LiveUpdateWindow
    {
        public LiveUpdateWindow()
        {
            InitializeComponent();

            // Recomputed on each size change because the position uses ActualWidth and
            // ActualHeight, leaving a 16-unit margin.
            this.SizeChanged += (sender, e) =>
            {
                var area = SystemParameters.WorkArea;
                this.Left = area.Right - this.ActualWidth - 16;
                this.Top = area.Bottom - this.ActualHeight - 16;
            };
        }
    }
}

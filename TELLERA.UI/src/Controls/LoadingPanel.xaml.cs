using System.Windows.Controls;

namespace LoadingPanelSample.Controls
{
    /// <summary>
    /// Covers the control it lies over while its DataContext's IsBusy is true, with the
    /// BusyMessage under a running progress bar.
    /// </summary>
    public partial class LoadingPanel : UserControl
    {
        public LoadingPanel()
        {
            InitializeComponent();
        }
    }
}

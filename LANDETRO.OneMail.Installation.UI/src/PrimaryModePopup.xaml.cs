using System.Windows;

namespace LANDETRO.OneMail.Installation.UI
{
    /// <summary>
    /// Warns before a primary installation: true means change to secondary, false continue as
    /// primary.
    /// </summary>
    public partial class PrimaryModePopup : Window
    {
        public PrimaryModePopup()
        {
            InitializeComponent();
        }

        private void Secondary_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

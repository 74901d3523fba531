using System.Collections.Generic;
using System.Windows;

namespace LANDETRO.OneMail.Installation.UI
{
    /// <summary>
    /// Lists the programs that hold files the setup needs; Continue gives true, Cancel gives false
    /// with ClosedWithCancel set.
    /// </summary>
    public partial class FileInUsePopup : Window
    {
        public FileInUsePopup(List<string> programs)
        {
            InitializeComponent();
            ProgramsListBox.ItemsSource = programs;
        }

        public bool ClosedWithCancel { get; private set; }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ClosedWithCancel = true;
            DialogResult = false;
        }
    }
}

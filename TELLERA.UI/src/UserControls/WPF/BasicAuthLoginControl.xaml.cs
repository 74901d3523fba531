using System.Windows.Controls;

namespace TELLERA.UI.UserControls.WPF
{
    /// <summary>
    /// The password step of a basic sign-in, shown once discovery found the user's auth type to be
    /// Basic; its DataContext is the login view model's BasicAuthDetails.
    /// </summary>
    public partial class BasicAuthLoginControl : UserControl
    {
        public BasicAuthLoginControl()
        {
            InitializeComponent();
        }
    }
}

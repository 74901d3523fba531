/*
 * Registers the service for installation, running as NetworkService and starting automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace TELLERA.CapturePolicySearch
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}

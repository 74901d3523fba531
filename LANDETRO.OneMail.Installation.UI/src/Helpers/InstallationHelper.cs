using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace LANDETRO.OneMail.Installation.UI.Helpers
{
    /// <summary>
    /// Reads and writes the bundle's string variables, which the engine hands to the MSI packages as
    /// properties.
    /// </summary>
    public class InstallationHelper
    {
        private readonly BootstrapperApplication _bootstrapper;
        private readonly Dictionary<string, PackageState> _packageStates;

        public InstallationHelper(BootstrapperApplication bootstrapper, Dictionary<string, PackageState> packageStates)
        {
            _bootstrapper = bootstrapper;
            _packageStates = packageStates;
        }

        /// <summary>
        /// Null while the variable is not set.
        /// </summary>
        public string GetInstallProperty(string name)
        {
            var variables = _bootstrapper.Engine.StringVariables;
            return variables.Contains(name) ? variables[name] : null;
        }

        public void SetInstallProperty(string name, string value)
        {
            _bootstrapper.Engine.StringVariables[name] = value;
        }
    }
}

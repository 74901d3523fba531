namespace TELLERA.VaultBoxMonitor.Service {
    using TELLERA.Components;
    using TELLERA.VaultBoxMonitor.Core;

    /// <summary>
    /// Windows service "m1vbmon": OnStart (in the designer half) creates the Vault Box monitor and
    /// starts it; OnStop stops it.
    /// </summary>
    public partial class VaultBoxMonitorService {
        /// <summary>
        /// Context of the Datacenter components, used to report unhandled exceptions.
        /// </summary>
        private readonly ComponentContext m_context;

        /// <summary>
        /// The monitor, null until OnStart.
        /// </summary>
        private VaultBoxMonitorServer m_VBMonitor;
    }
}

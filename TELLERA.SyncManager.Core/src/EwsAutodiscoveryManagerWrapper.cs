using log4net;
using System;
using TELLERA.EWS.Synchronization;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// Remoting front for the autodiscovery manager, published under OBJECT_URI so that other
    /// processes can call Validate.
    /// </summary>
    public class EwsAutodiscoveryManagerWrapper : MarshalByRefObject, IEwsAutodiscoveryManager
    {
        public static readonly string OBJECT_URI = "TELLERA/SyncManager/EwsAutodiscoveryManager";

        /// <summary>
        /// Static because remoting creates the wrapper instances itself; the host must assign this
        /// before any client connects.
        /// </summary>
        private static IEwsAutodiscoveryManager s_eadm;
        public static IEwsAutodiscoveryManager EwsAutodiscoveryManager
        {
            set { s_eadm = value; }
            get { return s_eadm; }
        }

        /// <summary>
        /// Constructor for the Client Proxy (OutOfProc) Manager. 
        /// This will be typically called  by the client (TaskDesc, etc...).
        /// </summary>
        public EwsAutodiscoveryManagerWrapper()
        {
            // Without an assigned manager every call would fail with a null reference, so
            // construction is refused instead.
            if (s_eadm == null)
            {
                s_log.Error("Attempt to use uninitialized instance of EWS Autodiscovery manager");
                throw new ApplicationException("EwsAutodiscoveryManagerWrapper not initialized");
            }
        }

        public bool Validate(string email, EWSProviderConfig ewsProviderConfig, out Uri discoveredUrl)
        {
            if (s_log.IsDebugEnabled)
            {
                s_log.Debug(string.Format("Validate( '{0}', {1} )",
                    email, ewsProviderConfig));
            }

            // The out value is marshalled back to the remote caller together with the return
            // value.
            return s_eadm.Validate(email, ewsProviderConfig, out discoveredUrl);
        }

        public override object InitializeLifetimeService()
        {
            // Turn off leases (and the timeouts).  The remoting manager will always be here.
            return null;
        }

        /// <summary>
        /// The logger is registered under the wrapped manager's type, so entries from both classes
        /// share one logger name.
        /// </summary>
        private static readonly ILog s_log = LogManager.GetLogger(typeof(EwsAutodiscoveryManager));
    }
}

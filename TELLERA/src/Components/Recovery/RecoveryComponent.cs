/*
 * Fetches recovery archive and index file lists from a recovery service and wraps each non-null
 * entry in a local archive object. Two methods use the customer ID from the registration
 * component; the others pass caller credentials and a type string. Every method handles a failure
 * the same way: it disconnects the service and throws a new exception that carries the original as
 * its inner exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TELLERA.Components.Registration;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Services;
using TELLERA.Datacenter.Services.Recovery;

using LegacyRecoveryArchive = TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive;
namespace TELLERA.Components.Recovery
{
    public class RecoveryComponent
    {
        private RegistrationComponent m_rc;

        /// <summary>
        /// Uses the recovery service from the shared ServicesManager instance; the other
        /// constructor accepts any IRecoveryService.
        /// </summary>
        public RecoveryComponent(RegistrationComponent rc)
            : this(rc, ServicesManager.GetInstance().Recovery)
        {
        }

        public RecoveryComponent(RegistrationComponent rc, IRecoveryService recoveryService)
        {
            this.m_rc = rc;

            svc = recoveryService;
        }

        private IRecoveryService svc { get; set; }

        /// <summary>
        /// The result array is not null-checked here, so a null from the service is caught below
        /// and reported as the wrapped exception.
        /// </summary>
        public ICollection ListIndexFiles()
        {
            try
            {
                LegacyRecoveryArchive[] ras = svc.listAvailableIndexFiles(
                    m_rc.LocalRegistration.CustomerID);

                IList ret = new ArrayList(ras.Length);
                foreach (LegacyRecoveryArchive ra in ras)
                {
                    // Null entries are skipped, so the returned count can be smaller than the
                    // service array.
                    if (ra != null)
                        ret.Add(new global::TELLERA.Components.Recovery.RecoveryArchive(ra));
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Disconnect runs before the rethrow; if Disconnect throws, its exception replaces
                // the wrapped one.
                svc.Disconnect();
                throw new Exception("An error occurred getting a list of recovery archives", ex);
            }
        }

        public ICollection listAvailableIndexFiles(string userName, string password, string type)
        {
            try
            {
                LegacyRecoveryArchive[] ras = svc.listAvailableIndexFiles(userName, password, type);

                // A null array from the service gives an empty list rather than an error.
                if (ras == null)
                    return new ArrayList();

                IList ret = new ArrayList(ras.Length);
                foreach (LegacyRecoveryArchive ra in ras)
                {
                    if (ra != null)
                        ret.Add(new global::TELLERA.Components.Recovery.RecoveryArchive(ra));
                }

                return ret;
            }
            catch (Exception ex)
            {
                svc.Disconnect();
                throw new Exception("An error occurred getting a list of recovery archives", ex);
            }
        }

        /// <summary>
        /// Works like listAvailableIndexFiles but calls the service's third variant and returns
        /// typed RecoveryArchive2 objects that carry type, owner and reviewer group.
        /// </summary>
        public IList<RecoveryArchive2> listAvailableIndexFiles3(string userName, string password, string type)
        {
            try
            {
                global::TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive2[] ras = 
                    svc.listAvailableIndexFiles3(userName, password, type);

                if (ras == null)
                    return new List<RecoveryArchive2>();

                IList<RecoveryArchive2> ret = new List<RecoveryArchive2>(ras.Length);
                foreach (var ra in ras)
                {
                    if (ra != null)
                        ret.Add(new RecoveryArchive2(ra));
                }

                return ret;
            }
            catch (Exception ex)
            {
                svc.Disconnect();
                throw new Exception("An error occurred getting a list of recovery archives", ex);
            }
        }

        /// <summary>
        /// Lists archives rather than index files for the registered customer, with the same null
        /// handling and failure path as ListIndexFiles.
        /// </summary>
        public ICollection ListRecoveryArchives()
        {
            try
            {
                LegacyRecoveryArchive[] ras = svc.listAvailableArchives(
                    m_rc.LocalRegistration.CustomerID);

                IList ret = new ArrayList(ras.Length);
                foreach (LegacyRecoveryArchive ra in ras)
                {
                    if (ra != null)
                        ret.Add(new global::TELLERA.Components.Recovery.RecoveryArchive(ra));
                }

                return ret;
            }
            catch (Exception ex)
            {
                svc.Disconnect();
                throw new Exception("An error occurred getting a list of recovery archives", ex);
            }
        }
    }
}

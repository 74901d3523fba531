using System;
using System.ServiceModel;

namespace SinkMessaging.WCF
{
    public delegate String ReplicationScopeKeyRequested();
    /// <summary>
    /// Parameter order matches GetConfiguration, so a handler bound to this delegate can forward
    /// its arguments to that operation unchanged.
    /// </summary>
    public delegate String GeneralConfigRequested(String sinkMachineName, String runningRedirectorVersion, String installedRedirectorVersion, String CurrentRewriteStateVersion, String CurrentReplicationStateVersion, String CurrentConfigVersion);

    /// <summary>
    /// WCF exposes only members marked OperationContract, so any new method added to this interface
    /// needs that attribute or remote sinks cannot call it.
    /// </summary>
    [ServiceContract()]
    public interface IQueryVALDERA
    {
        /// <summary>
        /// General method for requesting:
        /// 1. a new replication scope (in case sink is too outdated)
        /// 2. routing information
        /// 3. exchange configuration info
        /// </summary>
        [OperationContract]
        String GetConfiguration(String sinkMachineName, String runningRedirectorVersion, String installedRedirectorVersion, String CurrentRewriteStateVersion, String CurrentReplicationStateVersion, String CurrentConfigVersion);


        /// <summary>
        /// Methods for requesting things by themselves
        /// </summary>
        [OperationContract]
        String GetCurrentRewriteState(String sinkMachineName, String runningRedirectorVersion, String installedRedirectorVersion, String CurrentRewriteStateVersion);
        /// <summary>
        /// Takes only the rewrite version, so the reply cannot depend on the replication or config
        /// versions.
        /// </summary>
        [OperationContract]
        String GetCurrentReplicationState(String sinkMachineName, String runningRedirectorVersion, String installedRedirectorVersion, String CurrentReplicationStateVersion);
        /// <summary>
        /// Takes no arguments, so the key cannot vary by calling sink.
        /// </summary>
        [OperationContract]
        String GetReplicationScopeKey();

    }
}

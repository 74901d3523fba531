/*
 * Implements IQueryVALDERA by forwarding each call to a static delegate assigned by the hosting
 * code. The three state queries return null when no handler is set, while the scope-key query
 * throws instead. Because the delegates are static, every service instance shares the same
 * handlers.
 */
using System;

namespace SinkMessaging.WCF
{
    public delegate string CurrentRewriteStateRequested(string sinkMachineName, string runningRedirectorVersion, string installedRedirectorVersion, string CurrentRewriteStateVersion);
    public delegate string CurrentReplicationStateRequested(string sinkMachineName, string runningRedirectorVersion, string installedRedirectorVersion, string CurrentReplicationStateVersion);

    public class QueryVALDERAServiceType : IQueryVALDERA
    {
        /// <summary>
        /// Static, so assigning a handler once affects every service instance created for incoming
        /// calls.
        /// </summary>
        public static GeneralConfigRequested onGeneralConfigRequested;
        public static CurrentRewriteStateRequested onCurrentRewriteStateRequested;
        public static CurrentReplicationStateRequested onCurrentReplicationStateRequested;
        public static ReplicationScopeKeyRequested onReplicationScopeKeyRequested;

        public string GetConfiguration(string sinkMachineName, string runningRedirectorVersion, string installedRedirectorVersion, string CurrentRewriteStateVersion, string CurrentReplicationStateVersion, string CurrentConfigVersion)
        {
            // return the "general configuration" requested
            if (onGeneralConfigRequested != null)
            {
                // The handler's string is returned unchanged, and all six version arguments are
                // passed through as received.
                return onGeneralConfigRequested(sinkMachineName, runningRedirectorVersion, installedRedirectorVersion, CurrentRewriteStateVersion, CurrentReplicationStateVersion, CurrentConfigVersion);
            }
            else
                return null;
        }
        
        public string GetCurrentRewriteState(string sinkMachineName, string runningRedirectorVersion, string installedRedirectorVersion, string CurrentRewriteStateVersion)
        {
            // return the rewrite state requested
            if (onCurrentRewriteStateRequested != null)
            {
                return onCurrentRewriteStateRequested(sinkMachineName, runningRedirectorVersion, installedRedirectorVersion, CurrentRewriteStateVersion);
            }
            else
                return null;
        }
        
        public string GetCurrentReplicationState(string sinkMachineName, string runningRedirectorVersion, string installedRedirectorVersion, string CurrentReplicationStateVersion)
        {
            // return the "replication configuration" requested
            if (onCurrentReplicationStateRequested != null)
            {
                return onCurrentReplicationStateRequested(sinkMachineName, runningRedirectorVersion, installedRedirectorVersion, CurrentReplicationStateVersion);
            }
            else
                return null;
        }
    
        /// <summary>
        /// Unlike the other queries, a missing handler is an error here rather than a null reply.
        /// </summary>
        public string GetReplicationScopeKey()
        {
            // return the "replication scope key"
            if (onReplicationScopeKeyRequested != null)
            {
                return onReplicationScopeKeyRequested();
            }
            else
                throw new System.Exception("No event handlers set up for obtaining replication scope key");
        }
    }
}

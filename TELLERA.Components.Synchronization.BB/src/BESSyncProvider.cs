#region -- Imports --
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

using TELLERA.Components;
using TELLERA.Components.Utils;
using TELLERA.Components.IO;
using TELLERA.Datacenter.Legacy.DirectoryService;
using TELLERA.Components.Synchronization.MobileDevice;
using log4net.Util;
#endregion

namespace TELLERA.Components.Synchronization.BB
{
    public class BESSyncProvider : SyncProviderBase, IMobileDeviceSyncProvider
    {
        #region -- Class Constants --
        
        public const int DEVICE_PUSH_LISTENING_PORT = 5122;

        /// <summary>
        ///  Typically only used in Domino environments, this MDS port is always 8080.
        ///
        ///  In BES 4.x environments, (DEVICE_PUSH_LISTENING_PORT) 5122 is recommended, and
        ///  is the value used as the default in BES Admin.
        /// </summary>
        public const int DEFAULT_MDS_LISTENING_PORT = 8080;

        /// <summary>
        ///  Fail out if connection cannot be made in this time; also, fail out when trying
        ///  to receive response
        /// </summary>
        private const int TIMEOUT_MS = 30000; // 30 seconds

        /// <summary>
        ///  Just in case the MDS server is sending us a bad or unmanageable response, don't
        ///  allow more than this many bytes of response to be returned
        /// </summary>
        private const int MAX_RESPONSE_CHARS = 1000000; // 1 MB
        #endregion

        #region -- Member Data --

        /// <summary>
        /// The comparator is stateless, so one shared instance serves every sort.
        /// </summary>
        private static readonly log4net.ILog s_logger
           = log4net.LogManager.GetLogger(typeof(BESSyncProvider));

        private static readonly MdsComparator s_mdsComparator = new MdsComparator();

        protected IList<IBESDatabaseContent> m_besDatabases;

        private IBESProviderConfig m_myConfig;

        /// <summary>
        /// Counts every call to TestValidPush, simulated tests included, and is never reset, so it
        /// grows across repeated mapping runs.
        /// </summary>
        private int m_pushTestsTried;

        private bool m_isDisposed = false;
        #endregion

        #region -- Constructor --
        
        public BESSyncProvider()
        {
        }
        
        #endregion

        #region -- Public Functions --

        public override void Initialize(IProviderManager pm,
                                        ProviderDesc desc,
                                        ProviderConfig config)
        {
            base.Initialize(pm, desc, config);
            // The config must implement IBESProviderConfig; anything else, null included, makes
            // initialization throw.
            m_myConfig = config as IBESProviderConfig;

            if (m_myConfig == null)
            {
                throw new ArgumentException("Null or invalid ProviderConfig");
            }

            m_besDatabases = m_myConfig.GetBesDatabases();
        }

        #region IMobileDeviceSyncProvider Implementation

        public int GetPushTestsTried()
        {
            return m_pushTestsTried;
        }

        public IList<IMobileDeviceServer> GetMobileDeviceServers()
        {
            IList<IMobileDeviceServer> ret = new List<IMobileDeviceServer>();

            foreach (BESDatabase db in m_besDatabases)
            {
                foreach (BESServer srv in db.GetServers())
                {
                    ret.Add(srv);
                }
            }

            return ret;
        }
        
        public IList<IMobileDeviceUser> GetMobileDeviceUsers()
        {
            IList<IMobileDeviceUser> ret = new List<IMobileDeviceUser>();

            foreach (BESDatabase db in m_besDatabases)
            {
                foreach (BlackBerryUser usr in db.GetUsers())
                {
                    ret.Add(usr);
                }
            }

            return ret;
        }

        /// <summary>
        ///  Examine all users found in all databases
        ///
        ///  o If there are no servers attached to a db, skip the db.
        ///
        ///  o It is permitted for a database to have no users.  Skip the db.
        ///
        ///  o Iterate over all push servers that are defined for the db.  There should be exactly 1.
        ///    (An alternate implementation could hunt through all servers of a db to find the one that
        ///    is designated as central push.)
        ///
        ///  o For every user of the db, verify that there is a matching mds server, whether push
        ///    or non-push.  The match is on server id.
        ///
        ///  o If there are servers but on inverse match can be made to a user's server id, it is not
        ///    treated as an error.  In fact, there are situations where this is expected, as when
        ///    the BES users are restricted only to a subset of servers in the database.
        ///
        ///  o If there are users that have no match to any of their servers, emit a warning, and
        ///    do not add it to the list of valid mobile users.
        ///
        /// </summary>
        public IList<RimUserMapping> GetUserPinMappings(out string errorMsg)
        {
            IList<RimUserMapping> mappings = new List<RimUserMapping>();
            errorMsg = null;

            s_logger.Info("Rim Sync starting user mapping.");

            foreach (IBESDatabaseContent besDb in m_besDatabases)
            {
                s_logger.Info("Blackberry database: " + besDb.ServerName);

                IList<BESServer> servers = besDb.GetServers();

                // A database with no servers is still processed when ForceMdsHost is set, because
                // the override alone supplies the push address. In that case servers may be null,
                // which GetCentralPushServer tolerates.
                if (servers == null || servers.Count == 0)
                {
                    if (string.IsNullOrEmpty(besDb.ForceMdsHost))
                    {
                        s_logger.Info("No servers found (skipping database)");
                        continue;
                    }
                }

                IList<BlackBerryUser> users = besDb.GetUsers();
                if (users == null || users.Count == 0)
                {
                    s_logger.Info("No users found (skipping database)");
                    continue;
                }

                // 'host' and 'port' are used if there is a ForceMdsHost override
                String host = null;
                int port = 0;

                // The central push server is fixed once per database before the user loop, so
                // every user resolved through it gets the trimmed host.
                BESServer centralPushSrv = GetCentralPushServer(servers);
                if (null != centralPushSrv)
                {
                    centralPushSrv.FixDominoStyleHostIfNeeded();
                }

                if (! string.IsNullOrEmpty(besDb.ForceMdsHost))
                {
                    s_logger.Info("ForceMdsHost:  " + besDb.ForceMdsHost);
                    // An override that cannot be parsed skips the whole database rather than
                    // falling back to the server lookup. A parsed port of 0 means none was given,
                    // so 8080 is used.
                    bool ok = StringUtils.ParseHostWithPort(besDb.ForceMdsHost, out host, out port);
                    if (! ok)
                    {
                        s_logger.Warn("Invalid ForceMdsHost value:  " + besDb.ForceMdsHost);
                        continue;
                    }
                    if (port == 0)
                    {
                        port = DEFAULT_MDS_LISTENING_PORT;
                    }
                }

                List<BlackBerryUser> matchedUsers = new List<BlackBerryUser>(users.Count);

                // Iterate over the users, selecting a server for each that corresponds
                foreach (BlackBerryUser user in users)
                {
                    string mdsVersion = "";

                    // A non-empty override host takes priority for every user and supplies no MDS
                    // version, so the platform version is left unchanged.
                    if (! string.IsNullOrEmpty(host))
                    {
                        user.ResolvedMdsHost = host;
                        user.ResolvedMdsPort = port;
                    }
                    else
                    {
                        BESServer server = centralPushSrv;
                        if (null == server)
                        {
                            server = FindMdsWithNoCentralPushServer(servers, user);

                            if (null != server)
                            {
                                server.FixDominoStyleHostIfNeeded();
                            }
                            
                        }

                        // Users with no matching server are left out of the mapping. Their
                        // resolved host stays empty, which EmitWarningsForUnmatchedUsers relies on
                        // to report them.
                        if (null == server)
                        {
                            continue;
                        }

                        user.ResolvedMdsHost = server.MdsHost;
                        user.ResolvedMdsPort = server.WebServerListenPort;
                        mdsVersion = server.MdsVersion;
                    }

                    string platformVer = user.PlatformVer;
                    if (!string.IsNullOrEmpty(mdsVersion))
                    {
                        platformVer = (platformVer == null ? "" : platformVer);
                        // For example, platform "4.2" with MDS "4.1" becomes "4.2 (MDS 4.1)"; a
                        // null platform becomes " (MDS 4.1)".
                        user.PlatformVer = platformVer + " (MDS " + mdsVersion + ")";
                    }

                    if (s_logger.IsDebugEnabled)
                    {
                        s_logger.Debug("The push url for user " + user.BasicInfo() + " is " + user.GetPushUrl());
                    }
                    matchedUsers.Add(user);
                } // For each user

                EmitWarningsForUnmatchedUsers(users);

                // Sorting groups users by host and port, which TestValidPushUrls needs so that
                // each endpoint is tested only once.
                matchedUsers.Sort(s_mdsComparator);

                // One failed endpoint aborts the whole run and returns null, discarding mappings
                // already built for earlier databases.
                string testError = TestValidPushUrls(matchedUsers);
                if (! string.IsNullOrEmpty(testError))
                {
                    errorMsg = testError;
                    return null;
                }

                AddUserPinMappings(mappings, matchedUsers);
            } // for each database

            s_logger.Info("Rim Sync completed mapping.  Resulting count " + mappings.Count);
            return mappings;
        }

        private void AddUserPinMappings(IList<RimUserMapping> mappings,
                                        IList<BlackBerryUser> users)
        {
            RimUserMapping mapping;

            foreach (BlackBerryUser user in users)
            {
                mapping = new RimUserMapping();
                mapping.primaryEmail = user.MailboxSmtpAddr;
                mapping.userPin = user.UserPin;
                mapping.besUrl = user.GetPushUrl();

                mapping.appsVersion = user.AppsVer;
                mapping.homeNetwork = user.HomeNetwork;
                mapping.modelName = user.ModelName;
                mapping.platformVersion = user.PlatformVer;

                mappings.Add(mapping);
            }
        }

        /// <summary>
        ///  The users must already be sorted by host (and port)
        /// </summary>
        private String TestValidPushUrls(IList<BlackBerryUser> users)
        {
            // Only the first user of each run of identical host and port is tested. An unsorted
            // list would test an endpoint again every time it reappears.
            string lastHostPort = "";

            foreach (BlackBerryUser user in users)
            {
                string hostPort = user.GetResolvedMdsHostAndPort();

                if (!hostPort.Equals(lastHostPort))
                {
                    bool validMds = TestValidPush(user);
                    if (!validMds)
                    {
                        return "Test push failed.  Check BES MDS.  " + hostPort;
                    }
                    lastHostPort = hostPort;
                }
            }
            return null;
        }

        private bool TestValidPush(BlackBerryUser aUser)
        {
           string urlString = aUser.GetPushUrl();
           if (s_logger.IsDebugEnabled)
           {
               s_logger.Debug("TestValidPush: " + urlString);
           }
           m_pushTestsTried++;

           // When real tests are off, no request is sent, and the configured failure flag decides
           // the result.
           if (! m_myConfig.DoRealPushTest())
           {
               s_logger.Debug("Skipping actual test");
               return !m_myConfig.FailPushTests();
           }

           HttpWebResponse resp = null;
           Stream receiveStream = null;
           try
           {
               HttpWebRequest req;
               
               try
               {
                   req = (HttpWebRequest)WebRequest.Create(urlString);
                   req.Timeout = TIMEOUT_MS;
                   req.Method = "GET";

                   resp = (HttpWebResponse)req.GetResponse();

                   HttpStatusCode respCode = resp.StatusCode;
                   receiveStream = resp.GetResponseStream();

                   // GetResponse usually throws WebException for error statuses, so this branch
                   // catches non-OK codes that do not throw, such as other 2xx or 3xx codes. The
                   // body read is capped at MAX_RESPONSE_CHARS.
                   if (respCode != HttpStatusCode.OK)
                   {
                       string msg = StreamUtils.ReadLimitedAscii(receiveStream, MAX_RESPONSE_CHARS);
                       s_logger.Warn("Push response status: " + (int)respCode);
                       s_logger.Warn("Push response: [" + msg + "]");
                       return false;
                   }
               }
               catch (WebException wex)
               {
                   // The error response is assigned to resp so the finally block closes it as
                   // well.
                   resp = wex.Response as HttpWebResponse;
                   if (resp != null)
                   {
                       s_logger.Warn("Push response status: " + (int)resp.StatusCode);
                       string errorMsg = StreamUtils.ReadLimitedAscii(resp.GetResponseStream(), MAX_RESPONSE_CHARS);

                       s_logger.Warn("Push response: [" + errorMsg + "]");
                   }
                   else
                   {
                       s_logger.Warn("Exception attempting a test push message to " + urlString, wex);
                   }
                   return false;
               }
               catch (Exception ex)
               {
                   s_logger.Warn("Exception attempting a test push message to " + urlString, ex);
                   return false;
               }
           }
           finally
           {
               Http.SafeClose(receiveStream);
               Http.SafeClose(resp);
           }

           return true;
        }

        private void EmitWarningsForUnmatchedUsers(IList<BlackBerryUser> users)
        {
            if (null == users)
            {
                return;
            }

            foreach (BlackBerryUser user in users)
            {
                if (string.IsNullOrEmpty(user.ResolvedMdsHost))
                {
                    s_logger.Warn("User not found on any MDS server: " + user.BasicInfo());
                }
            }
        }

        private BESServer FindMdsWithNoCentralPushServer(IList<BESServer> besServers,
                                                        BlackBerryUser user)
        {
            if (null == besServers)
            {
                return null;
            }

            // There is no central push server, which is true for BES 3.x.  In that
            // case, just find any match that we can.  For 3.x and 4.0, there will be
            // a unique match if there is only a single MDS.
            foreach (BESServer server in besServers)
            {
                // Servers compatible with version 3.x are matched by BES name and never by id; for
                // them a name mismatch moves on to the next server. The first match in list order
                // wins.
                if (server.CompatVers == BESDatabase.CompatVersion.BES_3_6)
                {
                    if (! server.BesName.Equals(user.AssociatedBesName))
                    {
                        continue;
                    }
                    if (s_logger.IsDebugEnabled)
                    {
                        s_logger.Debug("(No CPS, 3.x) The user " + user.BasicInfo() + " is associated with  " + server.BesName);
                    }
                    return server;
                }

                // For other servers the match is on server id, and again the first match wins.
                if (server.ServerId == user.AssociatedBesServerId)
                {
                    if (s_logger.IsDebugEnabled)
                    {
                        s_logger.Debug("(No CPS) The user " + user.BasicInfo() + " is associated with  " + server.MdsHost + " " + server.MdsVersion);
                    }
                    return server;
                }
            }

            return null;
        }

        /// <summary>
        ///  Find the server designated as central push server.
        ///  If more than one is found, the first one is used.
        /// </summary>
        public static BESServer GetCentralPushServer(IList<BESServer> besServers)
        {
            if (null == besServers)
            {
                return null;
            }

            BESServer match = null;

            foreach (BESServer server in besServers)
            {
                if (server.IsPushServer)
                {
                    // When several servers are flagged for push, the first in list order is used
                    // and the rest are only logged.
                    if (match == null)
                    {
                        s_logger.Info("Central push server:  " + server.MdsHost + " " + server.MdsVersion);
                        match = server;
                    }
                    else
                    {
                        s_logger.Info("More than one central push server found.  Also saw  " + server.MdsHost + " " + server.MdsVersion);
                    }
                }
            }

            if (match == null)
            {
                s_logger.Warn("No central push server found.");
            }
            return match;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (m_isDisposed)
                return;

            if (isDisposing)
            {
                // Each database is disposed once and the list is nulled, so later calls to the
                // provider will fail.
                if (m_besDatabases != null)
                {
                    foreach (IBESDatabaseContent db in m_besDatabases)
                    {
                        db.Dispose();
                    }
                    m_besDatabases = null;
                }
            }

            m_isDisposed = true;
            base.Dispose(isDisposing);
        }

        #endregion

        #endregion

    }

    class MdsComparator : IComparer<BlackBerryUser>
    {
        public int Compare(BlackBerryUser x, BlackBerryUser y)
        {
            int compareHost = string.Compare(x.GetResolvedMdsHostAndPort(),
                y.GetResolvedMdsHostAndPort(), StringComparison.CurrentCulture);

            // Ties on host and port are broken by mailbox address, giving a deterministic order
            // within each endpoint group. The comparison uses the current culture, so the order
            // can differ between locales.
            if (compareHost < 0 || compareHost > 0)
            {
                return compareHost;
            }

            return string.Compare(x.MailboxSmtpAddr,
                y.MailboxSmtpAddr, StringComparison.CurrentCulture);
        }
    }
}

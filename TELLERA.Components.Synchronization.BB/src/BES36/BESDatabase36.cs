/*
 * Reads server and device-user records from a BES 3.6 SQL Server database through the connection
 * held by the BESDatabase base class. GetServers turns each MDSConfig row into a BESServer and
 * treats any unreadable field as fatal for the whole call. GetUsers turns each MDSMap row into a
 * BlackBerryUser, skips rows it cannot read, and swallows query failures, so a partial list can
 * come back. Each method opens its own reader and closes it in a finally block, so they can be
 * called one after the other in either order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using log4net;
using TELLERA.Components.Synchronization.BB;


namespace TELLERA.Components.Synchronization.BB.BES36
{
	/// <summary>
	/// Encapsulates workings of a BES 3.6 database.
	/// </summary>
#pragma warning disable 0612, 0618
    [Obsolete("Used for connecting databases for BES 3.x.  This is no longer supported.")]
    public class BESDatabase36 : BESDatabase
    {
		/// <summary>
		/// Tags the base with CompatVersion.BES_3_6, the same tag stamped on every server and user
		/// this class builds.
		/// </summary>
		public BESDatabase36(SqlConnection connection, string serverName) 
			: base(connection, serverName, CompatVersion.BES_3_6)
		{}

        /// <summary>
        /// A NULL fails these casts, since a DBNull is not a string, int or bool. Any row whose
        /// name, address, port or push flag cannot be cast makes the method log, write the
        /// exception to the console and rethrow. Callers therefore get either every configured
        /// server or an exception, never a partial list.
        /// </summary>
        public override IList<BESServer> GetServers()
        {
            string sqlQuery = "select " + 
				"   BESServerName, " + 
				" WebServerListenPort, " +
				" IsPushServer, " +
				" SRPInetAddress " + 
				" from MDSConfig";

            s_logger.Warn("Note:  BES 3.x is deprecated for Rim Sync:  " + ServerName);
            s_logger.Debug("The servers query is " + sqlQuery);

            IList<BESServer> list = new List<BESServer>();
				
            SqlDataReader dr = null;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlQuery, Connection);
                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    // BESServerName is read first so the warnings for the later fields can name
                    // the server.
                    string besName;
                    try
                    {
                        besName = (string)dr["BESServerName"];
                    }
                    catch (Exception)
                    {
                        s_logger.Warn("Unable to sync the required field BESServerName for a configured server");
                        throw;
                    }

                    string mdsHost;
                    try
                    {
                        mdsHost = (string)dr["SRPInetAddress"];
                    }
                    catch (Exception)
                    {
                        s_logger.Warn("Unable to sync the required field SRPInetAddress for BES Server " + besName);
                        throw;
                    }

                    int webServerListenPort;
                    try
                    {
                        webServerListenPort = (int)dr["WebServerListenPort"];
                    }
                    catch (Exception)
                    {
                        s_logger.Warn("Unable to sync the required field webServerListenPort for BES Server " + besName);
                        throw;
                    }

                    bool isPushServer;
                    try
                    {
                        isPushServer = (bool)dr["IsPushServer"];
                    }
                    catch (Exception)
                    {
                        s_logger.Warn("Unable to sync the required field  isPushServer for BES Server " + besName);
                        throw;
                    }

                    // MdsVersion is fixed at "3.x" because the query reads no version.
                    // FullyQualifiedMachineName is this database's ServerName on every row, while
                    // the per-row host goes to MdsHost from SRPInetAddress.
                    BESServer server = new BESServer 
                    { 
                        BesName = besName, 
                        CompatVers = CompatVersion.BES_3_6, 
                        MdsVersion = "3.x", 
                        WebServerListenPort = webServerListenPort, 
                        IsPushServer = isPushServer,
                        MdsHost = mdsHost,
                        FullyQualifiedMachineName = ServerName
                    };

                    s_logger.Debug(server.ToString());

                    list.Add(server);
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Failed to get server information from 3.6 BES " + ServerName, e);
                Console.WriteLine(e.ToString());
                throw;
            }
            finally
            {
                // Closing the reader in finally frees the connection for its next command whether
                // the loop finished or threw.
                if (dr != null) dr.Close();
            }

            return list;
        }

        /// <summary>
        /// Unlike GetServers, failures here do not escape. A bad row is logged and skipped by the
        /// per-row handler, and a failed query is logged and printed, leaving the rows read before
        /// it in the returned list.
        /// </summary>
        public override IList<BlackBerryUser> GetUsers()
        {
            IList<BlackBerryUser> list = new List<BlackBerryUser>();

            SqlDataReader dr = null;
            try
            {
                string sqlQuery = "select BESName, Email, Pin from MDSMap";
                s_logger.Debug("The user query is " + sqlQuery);

                SqlCommand cmd = new SqlCommand(sqlQuery, Connection);
                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    try
                    {
                        // A NULL Email fails this cast outside the inner try, so it goes straight
                        // to the per-row handler below and the row is skipped.
                        string userEmail = (string)dr["Email"];
                        try
                        {
                            userEmail = userEmail.ToLower();
                            s_logger.Debug("userEmail " + userEmail);
                        }
                        catch (Exception e)
                        {
                            s_logger.Warn("Unable to sync the required field userEmail for a user", e);
                            throw;
                        }

                        string besName;
                        try
                        {
                            besName = (string)dr["BESName"];
                            s_logger.Debug("BESName " + besName);
                        }
                        catch (Exception e)
                        {
                            s_logger.Warn("Unable to sync the required field BESName for user, " + userEmail, e);
                            throw;
                        }

                        string userPin;
                        try
                        {
                            Int32 intPin = (Int32)dr["Pin"];
                            // The int PIN becomes upper-case hex without leading zeros, so 255
                            // gives "FF" and 0x2A01BC3F gives "2A01BC3F". A negative value gives
                            // all eight two's-complement digits, so -1 gives "FFFFFFFF".
                            userPin = String.Format("{0:x}", intPin).ToUpper();
                            s_logger.Debug("userPin " + intPin + " " + userPin);
                        }
                        catch (Exception e)
                        {
                            s_logger.Warn("Unable to sync required field Pin for user, " + userEmail, e);
                            throw;
                        }

                        BlackBerryUser user = new BlackBerryUser
							{
								AssociatedBesName = besName, 
								UserPin = userPin, 
								MailboxSmtpAddr = userEmail, 
								CompatVers = CompatVersion.BES_3_6,
							};

                        s_logger.Debug("Adding user " + userEmail);
                        list.Add(user);
                    }
                    catch (Exception e)
                    {
                        // Catching here keeps one unreadable row from ending the loop; the next
                        // dr.Read() carries on with the following row.
                        s_logger.Warn("Unable to sync a BlackBerry user, missing required information",e);
                    }
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Failed to get user information from 3.6 BES " + ServerName, e);
                Console.WriteLine(e.ToString());
            }
            finally
            {
                if (dr != null) dr.Close();
            }
			
            return list;
        }
    }
#pragma warning restore 0612, 0618
}

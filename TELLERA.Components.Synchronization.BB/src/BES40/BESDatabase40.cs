/*
 * Reads server and device-user records from a BES 4.0 SQL Server database over the base class
 * connection. Each method runs one query and builds an object per row with the base class field
 * helpers. An object is added only when every required field was found and its IsValid check
 * passes; otherwise the row is dropped. No exceptions are caught here, so a failing query reaches
 * the caller, but the reader is closed through SafeClose either way.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using TELLERA.Components.Synchronization.BB;
 
namespace TELLERA.Components.Synchronization.BB.BES40
{
	/// <summary>
	/// Encapsulates workings of a BES 4.0 database.
	/// </summary>
	public class BESDatabase40 : BESDatabase
	{
		/// <summary>
		/// Tags the base with CompatVersion.BES_4, matching the tag set on every server and user
		/// built below.
		/// </summary>
		public BESDatabase40(SqlConnection connection, string serverName) 
			: base(connection, serverName, CompatVersion.BES_4)
		{}

		public override IList<BESServer> GetServers()
		{
			string sqlQuery = 
                "SELECT MDSHost, BESId, WebServerListenPort, IsPushServer, Version " +
                "FROM vMDSConfig " +
                "ORDER BY MDSHost;";

			IList<BESServer> list = new List<BESServer>();

			SqlDataReader dr = null;
			try
			{
				SqlCommand cmd = new SqlCommand(sqlQuery, Connection);
				dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					s_logger.Debug("new row...");
					BESServer server = new BESServer();
					server.CompatVers = CompatVersion.BES_4;
					server.FullyQualifiedMachineName = ServerName;

					// fatalError gathers the outcome of each required field. Every field is still
					// read after one fails, and the row is judged only after the last one.
					bool fatalError = false;
					
					server.MdsHost = GetRequiredStringField(dr, "MDSHost", ServerName);
					if (string.IsNullOrEmpty(server.MdsHost))
					{
						fatalError = true;
					}

					bool found = false;
					// found is reused for each int field. As an out parameter it is overwritten by
					// every call, so each check sees only its own field.
					server.ServerId =
						GetRequiredIntField(out found, dr, "BESId", server.MdsHost);
					if (!found)
					{
						fatalError = true;
					}
					
					server.WebServerListenPort = 
						GetRequiredIntField(out found, dr, "WebServerListenPort", server.MdsHost);
					if (!found)
					{
						fatalError = true;
					}

					// IsPushServer is optional and only a bool value is copied. A NULL (DBNull)
					// leaves the property at the value BESServer starts with and does not reject
					// the row.
					object isPushServerValue = dr["IsPushServer"];
					if (isPushServerValue is bool)
					{
						server.IsPushServer = (bool) isPushServerValue;
					}

					server.MdsVersion = GetRequiredStringField(dr, "Version", server.MdsHost);
					if (string.IsNullOrEmpty(server.MdsVersion))
					{
						fatalError = true;
					}
                    if (!fatalError)
                    {
                        if (server.IsValid())
                        {
                            s_logger.Debug(server.ToString());

                            list.Add(server);
                        }
                        else
                        {
                            s_logger.Warn("Skipping invalid BES Server");
                        }
                    }
				}
			}
			finally
			{
				BESDatabase.SafeClose(dr);
			}

			return list;
		}

		public override IList<BlackBerryUser> GetUsers()
		{
			IList<BlackBerryUser> list = new List<BlackBerryUser>();

			SqlDataReader dr = null;
			try
			{
                // The comma join pairs each handheld with its UserConfig row through UserConfigId
                // = u.Id, so a handheld with no matching UserConfig row is not returned.
                string sqlQuery =
                    "SELECT " +
                    "  v.PIN             AS PIN," +
                    "  v.UserConfigId    AS UserConfigId," +
                    "  v.ServerConfigId  AS ServerConfigId," +
                    "  v.DisplayName     AS DisplayName," +
                    " v.ModelName       AS ModelName," +
                    "  v.HomeNetwork     AS HomeNetwork," +
                    "  v.PlatformVer     AS PlatformVer," +
                    "  v.AppsVer         AS AppsVer," +
                    "  u.MailboxSMTPAddr AS MailboxSMTPAddr " +
                    " FROM vHandheldSummaryInfo v, UserConfig u " +
                    "WHERE UserConfigId = u.Id";

				s_logger.Debug("4.0 getUsers query: " + sqlQuery);
				SqlCommand cmd = new SqlCommand(sqlQuery, Connection);
				dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					s_logger.Debug("new row...");
					BlackBerryUser user = new BlackBerryUser();
					user.CompatVers = CompatVersion.BES_4;

					bool fatalError = false;

					// PIN is taken as the string the view supplies, with none of the hex
					// formatting the 3.6 reader applies. The PIN is then passed as the last
					// argument of the required-field helpers that follow.
					user.UserPin = GetRequiredStringField(dr, "PIN", ServerName);
					if (string.IsNullOrEmpty(user.UserPin))
					{
						fatalError = true;
					}

					bool found = false;
					user.BesUserID =
						GetRequiredIntField(out found, dr, "UserConfigId", user.UserPin);
					if (!found)
					{
						fatalError = true;
					}


					user.AssociatedBesServerId =
						GetRequiredIntField(out found, dr, "ServerConfigId", user.UserPin);
					if (!found)
					{
						fatalError = true;
					}


					user.MailboxSmtpAddr = GetRequiredStringField(dr, "MailboxSMTPAddr", user.UserPin);
					if (string.IsNullOrEmpty(user.MailboxSmtpAddr))
					{
                        fatalError = true;
                    }
					

					//
					// Get optional AND user specific data
					//
					user.DisplayName = GetOptionalStringField(dr, "DisplayName");
					// Empty optional fields never set fatalError, so a row can be kept with any of
					// these five values missing.
					user.ModelName = GetOptionalStringField(dr, "ModelName");
					user.HomeNetwork = GetOptionalStringField(dr, "HomeNetwork");
					user.PlatformVer = GetOptionalStringField(dr, "PlatformVer");
					user.AppsVer = GetOptionalStringField(dr, "AppsVer");


					if ( !fatalError)
					{
						if (user.IsValid())
						{
							list.Add(user);
							s_logger.Debug("Adding user " + user.BasicInfo());
						}
						else
						{
							s_logger.Warn("Skipping invalid blackberry user " + user.BasicInfo());
						}
					}
				}
			}
			finally
			{
				BESDatabase.SafeClose(dr);
			}
			
			return list;
		}
	}
}

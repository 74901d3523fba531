using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using log4net;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.BB
{
	// We use the abstract factory pattern to create the appropriate object.
	// Note that this base class doesn't attempt to provide much in the way of unifing methods.
	// Because the schema can change between different versions of BES we don't want to
	// just create one class and try to drop optional fields into it.

	public abstract class BESDatabase : IBESDatabaseContent, IDisposable
	{
		protected static ILog	s_logger = LogManager.GetLogger(typeof(BESDatabase));

		protected enum AuthType { WINDOWS_AUTH, SQL_AUTH };

		public enum CompatVersion
		{
			BES_3_6,		// MDSConfig describes servers, MDSMap describes users.
			BES_4			// BES Server programs access a common SQL database.
		}

		protected string				m_serverName;
		protected SqlConnection			m_connection = null;

		protected CompatVersion			m_compatVersion;

		private	string					m_forceMdsHost = null;

		// BESDatabase subclasses must implement these abstract methods.

		abstract public IList<BESServer>		GetServers();
		abstract public IList<BlackBerryUser>	GetUsers();

		protected BESDatabase(SqlConnection connection, string serverName, CompatVersion compatVersion)
		{
			m_connection = connection;
			m_serverName = serverName;

			m_compatVersion = compatVersion;
		}

		/// <summary>
		/// Matches user tables ('U') and views ('V'), so a required name may be satisfied by a view
		/// such as vMDSConfig. Returns false if the query throws.
		/// </summary>
		static private bool HasTables(SqlConnection conn, string[] requiredTables)
		{
			// Run a query to find all tables matching table or view and named something in the argument list.
			string	query = "SELECT DISTINCT name FROM sysobjects WHERE type IN ('U', 'V') AND name IN (";
			for(int index = 0; index < requiredTables.Length; index++) {
				query += ("'" + requiredTables[index] + "'");
				if(index != (requiredTables.Length - 1)) {
					query += ",";
				}
			}
			query += ")";

			s_logger.Debug("The query is " + query);

			// The query results should match the number of arguments, if not return false.

			ArrayList	nameList = new ArrayList();

			SqlDataReader reader = null;
			try {
				SqlCommand	myCommand = new SqlCommand(query, conn);

				reader = myCommand.ExecuteReader();

				while(reader.Read()) {
					string	tableName = (string)reader["name"];
					nameList.Add(tableName);
				}
			} catch(Exception exc) {		// Excpetion in query means that we can't count.
				s_logger.Warn("Exception getting required BES tables.", exc);
				return false;
			} finally {
				SafeClose(reader);
			}

			// DISTINCT collapses repeated names, so a requiredTables array with duplicate entries
			// can never match this count and always yields false.
			if(nameList.Count != requiredTables.Length) {
				s_logger.Info("This database does not have the required tables, the query is: " + query);
				s_logger.Info("Tables found: ");
				foreach(string s in nameList) {
					s_logger.Info("   " + s);
				}
				return false;
			}
			
			// This database contains all the tables specified.
			return true;
		}

		static private StringBuilder AddConnectionParameter(StringBuilder sb, string param, string value)
		{
			sb.Append(param).Append('=').Append(value).Append(';');
			return sb;
		}


		static private SqlConnection CreateConnection(
				string serverName,
				string instanceName,
				string databaseName,
				AuthType authType,
				string userId,
				string password)
		{
			string	host;
			int		port = 0;
			bool	ok = StringUtils.ParseHostWithPort(serverName, out host, out port);
			if(!ok) {
				s_logger.Warn("Invalid serverName:  " + serverName);
				return null;
			}

			StringBuilder	sb = new StringBuilder(80);
			// For example, host "db1", instance "SQLEXPRESS" and port 1433 give
			// "server=db1\SQLEXPRESS,1433;".
			sb.Append("server=");
			sb.Append(host);
			if(!StringUtils.isEmptyOrNull(instanceName)) {
				sb.Append('\\');
				sb.Append(instanceName);
			}
			// A port of 0 means none was parsed, so the ",port" suffix is left out.
			if(port != 0) {
				sb.Append(',');
				sb.Append(port);
			}
			sb.Append(';');

			AddConnectionParameter(sb, "database", databaseName);
			// SqlClient reads this value in seconds.
			AddConnectionParameter(sb, "connection timeout", "20");

			if(authType == AuthType.WINDOWS_AUTH) {
				AddConnectionParameter(sb, "Trusted_Connection", "true");
			} else {
				AddConnectionParameter(sb, "user id", userId);
				AddConnectionParameter(sb, "password", password);
				AddConnectionParameter(sb, "Trusted_Connection", "false");
			}

			string	connectionStr = sb.ToString();
			// Only SQL logins carry a password in the string, so only that form is masked before
			// logging.
			string	logStr = (authType == AuthType.WINDOWS_AUTH) ? connectionStr
					: connectionStr.Replace("password=" + password + ";", "password=*****;");
			if(s_logger.IsDebugEnabled) {
				s_logger.Debug("Attempting connection:  " + logStr);
			}
			
			SqlConnection	sqldata = new SqlConnection(connectionStr);

			// Open failures are logged and turned into a null return, so every caller must check
			// for null.
			try {
				sqldata.Open();
			} catch (Exception exc) {
				s_logger.Warn("Unable to open connection: " + logStr, exc);
				sqldata = null;
			}

			return sqldata;
		}

		static public string[]	GetDatabaseNames(string serverName, string instanceName)
		{
			return GetDatabaseNames(serverName, instanceName, null /* userId */, null /* password */);
		}

		static public string[] GetDatabaseNames(string serverName, string instanceName, string userId, string password)
		{
			ArrayList	databaseNames = new ArrayList();

			AuthType	authType;
			// Only a null userId selects Windows authentication; an empty string still selects a
			// SQL login.
			if(userId == null) {
				authType = AuthType.WINDOWS_AUTH;
			} else {
				authType = AuthType.SQL_AUTH;
			}

			SqlConnection	conn = null;
			SqlDataReader	reader = null;
			try {
				conn = CreateConnection(serverName, instanceName,
						"master", // master database exists regardless.
						authType, userId, password);

				// sysdatabases in master lists the databases on the server, so the result holds
				// database names.
				string		query = "select name from sysdatabases";

				SqlCommand myCommand = new SqlCommand(query, conn);

				reader = myCommand.ExecuteReader();

				while(reader.Read()) {
					string name = (string)reader["name"];
					databaseNames.Add(name);
				}

			} catch(Exception exc) {		// Excpetion in query means that we can't count.
				s_logger.Warn("Exception getting required BES tables.", exc);
				return null;
			} finally {
				SafeClose(reader);
				SafeClose(conn);
			}

			return (string[])databaseNames.ToArray(typeof(string));
		}

		/// <summary>
		/// Close errors are logged and swallowed so a finally block never replaces the exception
		/// that got there first.
		/// </summary>
		protected static void SafeClose(SqlDataReader reader)
		{
			if(reader != null) {
				try {
					s_logger.Debug("Closing DB reader");
					reader.Close();
				} catch(Exception exc) {
					s_logger.Warn("Exception closing reader:  " + exc);
				}
			}
		}

		protected static void SafeClose(SqlConnection conn)
		{
			try {
				if(conn != null) {
					s_logger.Debug("Closing DB connection");
					conn.Close();
				}
			} catch(Exception exc) {
				s_logger.Warn("Exception closing connection:  " + exc);
			}
		}

		// Factory method to create an appropriate database using a known serverName.
		static public BESDatabase CreateDatabase(string serverName, string instanceName, string databaseName)
		{
			return CreateDatabase(serverName, instanceName, databaseName, null /* userId */, null /* password */);
		}

		// Factory method to create an appropriate database using a known serverName
		// Set userId to null to use Windows authentication.
		static public BESDatabase CreateDatabase(string serverName, string instanceName, string databaseName,
				string userId, string password)
		{
			AuthType	authType;
			if(userId == null) {
				authType = AuthType.WINDOWS_AUTH;
			} else {
				authType = AuthType.SQL_AUTH;
			}

			SqlConnection	conn = CreateConnection(serverName, instanceName, databaseName, authType, userId, password);
			if(conn == null) {			// Can't open a conneciton, return a null database.
				s_logger.Warn("Unable to connect to the database " + serverName);
				return null;
			}

			// Which sort of database is this?
			//
			// 1) We generally look in MDSConfig to find something for the particular BlackBerry Server
			// This table exists in BES3.6 and BES4.0
			// 
			// 2) BES4 also desribes where to find other BES servers.  We check that there are
			// two tables  'ServerConfig' and 'UserConfig' in the database.
			// This table doesn't exist in BES 3.6.

			string[]	bes36, bes40;
			bes36 = new string[]{
				"MDSConfig",			// Only in berbbes 3.6+
				"MDSMap"
			};

			bes40 = new string[]{
				"ServerConfig",
				"vMDSConfig", // This view is the dbo.MDSConfig if that table exists. otherwise it is BESMgmt_42.dbo.ServerConfig.
				"vHandheldSummaryInfo", // Supports BB.Users.emailAddr
				"UserConfig"
			};

			// The BES 4 set is tested first because MDSConfig exists in both generations; testing
			// the 3.6 set first could classify a BES 4 database as 3.6.
			if(HasTables(conn, bes40)) {
				// The open connection passes to the returned object, which closes it in Dispose.
				return new Synchronization.BB.BES40.BESDatabase40(conn, serverName);
			}

			if(HasTables(conn, bes36)) {
				return new BES36.BESDatabase36(conn, serverName);
			}

			SafeClose(conn);
			return null;		// Database type is unknown.
		}

		public SqlConnection Connection
		{
			get { return m_connection; }
			set { m_connection = value; }
		}

		public CompatVersion CompatVers
		{
			get { return m_compatVersion; }
		}

		public string ServerName
		{
			get { return m_serverName; }
		}

		public string ForceMdsHost
		{
			get { return m_forceMdsHost; }
			set { m_forceMdsHost = value;}
		}

		#region IDisposable members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Makes repeated Dispose calls, or a finalizer run after Dispose, do nothing.
		/// </summary>
		bool m_isDisposed = false;

		protected virtual void Dispose(bool isDisposing)
		{
			if(m_isDisposed)
				return;

			// The connection is a managed object, so it is closed only on an explicit Dispose and
			// never from the finalizer.
			if(isDisposing)
			{
				SafeClose(m_connection);
			}

			m_isDisposed = true;
		}

		~BESDatabase()
		{
			Dispose(false);
		}
		#endregion


		// These utility methods let us get the required fields for all same and complain if we don't
		protected string GetRequiredStringField(SqlDataReader myReader, string name, string context)
		{
			object	value = myReader[name];
			string	sRet = null;
			// A NULL column comes back as DBNull rather than a string, so it is logged as a bad
			// field and null is returned.
			if(value is string) {
				sRet = (string)value;
				s_logger.Debug(name + ": " + sRet);
			} else {
				LogBadField("Unable to read the required string field " + name + " in ", context, value);
			}
			return sRet;
		}

		protected int GetRequiredIntField(out bool ok, SqlDataReader myReader, string name, string context)
		{
			ok = false;
			object	value = myReader[name];
			// -1 is also a valid stored value, so callers must use ok, not the return value, to
			// detect failure.
			int		iRet = -1;
			if(value is int) {
				iRet = (int)value;
				s_logger.Debug(name + ": " + iRet);
				ok = true;
			} else {
				LogBadField("Unable to read the required int field " + name + " in ", context, value);
			}

			return iRet;
		}

		protected int GetOptionalIntField(SqlDataReader myReader, string name)
		{
			object	value = myReader[name];
			// A NULL or non-int column yields -1, which cannot be told apart from a stored -1.
			int		iRet = -1;
			if(value is int) {
				iRet = (int)value;
			}
			if(s_logger.IsDebugEnabled) {
				s_logger.Debug("Optional field " + name + ": " + iRet);
			}

			return iRet;
		}

		protected string GetOptionalStringField(SqlDataReader myReader, string name)
		{
			object	value = myReader[name];
			// A NULL or non-string column yields null without logging an error.
			string	sRet = null;
			if(value is string) {
				sRet = (string)value;
			}
			if(s_logger.IsDebugEnabled) {
				s_logger.Debug("Optional field " + name + ": " + sRet);
			}

			return sRet;
		}

		protected void LogBadField(string message, string context, object value)
		{
			StringBuilder	sb = new StringBuilder();
			sb.Append(message);
			sb.Append(' ');
			sb.Append(context);
			sb.Append(' ');
			// The value and its runtime type are both logged so a wrong column type shows up in
			// the message.
			if(value != null) {
				sb.Append(value);
				sb.Append(' ');
				sb.Append(value.GetType().ToString());
			} else {
				sb.Append("[null]");
			}
			s_logger.Error(sb.ToString());
		}

		static public string GetCompatVersionStr(CompatVersion vers)
		{
			switch(vers) {
			case CompatVersion.BES_3_6:
				return "BES 3.6";
			case CompatVersion.BES_4:
				return "BES 4+";

			default:
				// Values outside the enum still format, for example "Unknown CompatVers 7".
				return "Unknown CompatVers " + vers;
			}
		}

	}
}

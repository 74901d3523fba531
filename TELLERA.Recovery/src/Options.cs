/*
 * Holds recovery settings read from the config store's RECOVERY_COMPONENT and TELLERA_COMPONENT
 * sections. The constructor fetches a branded product name for log text and then calls Load, which
 * reads each value with a default fallback, raises MaxStaleDataDays to a minimum and maps integer
 * flags to booleans. Save writes back only the local archive path and username, and only when
 * their setters recorded a change. Every other property, the password included, lives in memory
 * only.
 */
using System;
using TELLERA.Components.Config;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Services.Authentication;
using log4net;

namespace TELLERA.Recovery
{
	public class Options
	{
		/// <summary>
		/// These defaults serve both as initial field values and as GetValue fallbacks;
		/// DEFAULT_MAX_STALE_DATA_DAYS is also the enforced minimum.
		/// </summary>
		const int DEFAULT_NUM_THREADS = 3;
		const int DEFAULT_MAX_RETRIES = 1;
		const int DEFAULT_MAX_CHUNK_RETRIES = 2;
		const int DEFAULT_MAX_ZIP_RETRIES = 3;
		const int DEFAULT_RETRY_SLEEP = 1;
		const int DEFAULT_MAX_STALE_DATA_DAYS = 3;

		const string LOCAL_ARCHIVE_NAME = "Local Archive Path";
		
		const string TELLERA_ROOT_USER = "Username";
		const string THREAD_COUNT = "ThreadCount";
		const string MAX_RETRIES = "MaxRetries";
		const string MAX_CHUNK_RETRIES = "MaxChunkRetries";
		const string MAX_ZIP_RETRIES = "MaxZipRetries";
		const string RETRY_SLEEP = "RetrySleep";
		const string MAX_STALE_DATA_DAYS = "MaxStaleDataDays";
		const string IGNORE_DLIST_AND_GROUPS_DATA = "IgnoreDListAndGroupsData";
		const string ENALBE_DN_LOOKUP = "EnableDNLookUp";

		const string RECOVERY_MANAGER_WORKING_DIR = "Recovery";

		/// <summary>
		/// Only the LocalArchivePath and Username setters raise this flag.
		/// </summary>
		bool m_bSaveNeeded = false;
		string m_localArchivePath = string.Empty;
		/// <summary>
		/// Resolves to the common application data folder, then the brand folder, then "Recovery".
		/// </summary>
		string m_localArchivePathDefault = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FileUtils.GetBrandNameFolder()), "Recovery");
		string m_username = string.Empty;
		int m_threadCount = DEFAULT_NUM_THREADS;
		private static readonly ILog s_logger = LogManager.GetLogger(typeof(Options));
		private int m_maxRetries = DEFAULT_MAX_RETRIES;
		private int m_maxZipRetries = DEFAULT_MAX_ZIP_RETRIES;
		private int m_maxChunkRetries = DEFAULT_MAX_CHUNK_RETRIES;
		private int m_retrySleep = DEFAULT_RETRY_SLEEP;
		private int m_maxStaleDataDays = DEFAULT_MAX_STALE_DATA_DAYS;
		/// <summary>
		/// Replaced with branded text in the constructor and used only in a Load warning.
		/// </summary>
		String m_tellera_string = "TELLERA";

        string m_password = string.Empty;

		public Options()
		{
			Brander brander = Brander.getInstance();
			m_tellera_string = brander.getBrandedText("BrandingText", "RecoveryWizard.Options.tellera_string", m_tellera_string);
			Load();
		}

		public string LocalArchivePath
		{
			get 
			{
				// An empty path is replaced by the default and stored, without raising the save
				// flag; a null assigned through the setter also reads back as the default.
				if (string.IsNullOrEmpty(m_localArchivePath))
				{
					m_localArchivePath = m_localArchivePathDefault;
				}
				return m_localArchivePath;
			}
			set
			{
				// Assigning the current value leaves the save flag untouched.
				if (value != m_localArchivePath)
				{
					m_bSaveNeeded = true;
					m_localArchivePath = value;
				}
			}
		}

		public string Username 
		{ 
			get 
			{ 
				return m_username; 
			} 
			set 
			{
				// Null is normalized to empty, so clearing an empty username is not a change.
				if (value == null)
				{
					value = string.Empty;
				}

				if (value != m_username)
				{
					m_bSaveNeeded = true;
					m_username = value;
				}
			}
		}
		public string Password
		{
			get
			{
				return m_password;
			}
			set
			{
				m_password = value == null ? string.Empty : value;
			}
		}
		public UserAuthenticationType AuthenticationType { get; set; }

		public int ThreadCount
		{
			get
			{
				return m_threadCount;
			}
			set
			{
				m_threadCount = value;
			}
		}

		public int MaxRetries
		{
			get
			{
				return m_maxRetries;
			}
			set
			{
				m_maxRetries = value;
			}
		}

		public int MaxChunkRetries
		{
			get
			{
				return m_maxChunkRetries;
			}
			set
			{
				m_maxChunkRetries = value;
			}
		}

		public int MaxZipRetries
		{
			get
			{
				return m_maxZipRetries;
			}
			set
			{
				m_maxZipRetries = value;
			}
		}
		public int RetrySleep
		{
			get
			{
				return m_retrySleep;
			}
			set
			{
				m_retrySleep = value;
			}
		}

		public int MaxStaleDataDays
		{
			get
			{
				return m_maxStaleDataDays;
			}
			set
			{
				m_maxStaleDataDays = value;
			}
		}

		/// <summary>
		/// Do not process DLIST files and Groups during import
		/// </summary>
		public bool IgnoreDListAndGroupsData{ get; set; }

		public bool EnableDNLookUp { get; set; }

		public void Load()
		{
			// The flag is reset first, but the setters below raise it again whenever a loaded
			// value differs. On the first Load the archive path field is empty, so any non-empty
			// stored or default path marks a save as needed.
			m_bSaveNeeded = false;

			var config = ConfigManager.Instance;
			// One try covers the whole section, so an exception partway keeps the values already
			// loaded and leaves the rest at their previous values.
			try
			{
				LocalArchivePath		= config.GetValue<string>("RECOVERY_COMPONENT", Options.LOCAL_ARCHIVE_NAME, m_localArchivePathDefault);
				ThreadCount				= config.GetValue<int>("RECOVERY_COMPONENT", Options.THREAD_COUNT, Options.DEFAULT_NUM_THREADS);
				MaxRetries				= config.GetValue<int>("RECOVERY_COMPONENT", Options.MAX_RETRIES, Options.DEFAULT_MAX_RETRIES);
				MaxZipRetries			= config.GetValue<int>("RECOVERY_COMPONENT", Options.MAX_ZIP_RETRIES, Options.DEFAULT_MAX_ZIP_RETRIES);
				MaxChunkRetries			= config.GetValue<int>("RECOVERY_COMPONENT", Options.MAX_CHUNK_RETRIES, Options.DEFAULT_MAX_CHUNK_RETRIES);
				RetrySleep				= config.GetValue<int>("RECOVERY_COMPONENT", Options.RETRY_SLEEP, Options.DEFAULT_RETRY_SLEEP);
				MaxStaleDataDays		= config.GetValue<int>("RECOVERY_COMPONENT", Options.MAX_STALE_DATA_DAYS, Options.DEFAULT_MAX_STALE_DATA_DAYS);
				// For example, a stored 1 is raised to 3, and it is logged at debug level.
				if (MaxStaleDataDays < Options.DEFAULT_MAX_STALE_DATA_DAYS)
				{
					s_logger.Debug("MaxStaleDataDays in the registry is less than minimum max stale data days. MaxStaleDataDays in registry is set to: " + MaxStaleDataDays + ", it will be set to: " + DEFAULT_MAX_STALE_DATA_DAYS);
					MaxStaleDataDays	= Options.DEFAULT_MAX_STALE_DATA_DAYS;
				}
				var ignoreDListAndGroupsData = config.GetValue<int>("RECOVERY_COMPONENT", IGNORE_DLIST_AND_GROUPS_DATA, 0);
				// Only a stored 1 means true. EnableDNLookUp falls back to 1, so it is on unless
				// another number is stored.
				IgnoreDListAndGroupsData = ignoreDListAndGroupsData == 1 ? true : false;
				var enableDNLookUpValue = config.GetValue<int>("RECOVERY_COMPONENT", ENALBE_DN_LOOKUP, 1);
				EnableDNLookUp = enableDNLookUpValue == 1 ? true : false;  
			}
			catch (Exception e)
			{
				s_logger.Warn("Can't load RecoveryManager registry key, reverting to defaults", e);
			}

			// Kept in its own try, so a failure here does not undo the recovery section already
			// loaded.
			try
			{
				// The current username is the fallback, so a missing value keeps it and does not
				// raise the save flag.
				Username					= config.GetValue<string>("TELLERA_COMPONENT", Options.TELLERA_ROOT_USER, m_username);
			}
			catch (Exception e)
			{
				s_logger.Warn("Can't load " + m_tellera_string + " registry key, reverting to defaults", e);
			}
		}

		public void Save()
		{
			// The flag is cleared only after both writes succeed, so a failed save leaves it set
			// and the next Save tries again.
			if (!m_bSaveNeeded)
				return;

			try
			{
				var config = ConfigManager.Instance;
				config.SetValue("RECOVERY_COMPONENT",	Options.LOCAL_ARCHIVE_NAME, LocalArchivePath);
				config.SetValue("TELLERA_COMPONENT",		Options.TELLERA_ROOT_USER,		Username);
				
				m_bSaveNeeded = false;
			}
			catch (Exception e)
			{
				s_logger.Warn("Can't save options to registry", e);
			}
		}
	}
}

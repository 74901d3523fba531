/*
 * Connects the synchronization service to Exchange mailboxes through a MAPI COM wrapper, holding
 * up to two logged-on connections: one using RPC over TCP for mailboxes on servers before Exchange
 * 2013, and one using RPC over HTTP/S for the rest. Initialize first decides which profiles are
 * enabled from Exchange environment data, the provider config and the registry. It then logs on
 * each enabled connection with retries and builds the mail server attribute from one of them.
 * Worker threads bracket their MAPI use with ThreadInitialize and ThreadUninitialize, a per-thread
 * count that initializes MAPI once per thread. ConnectToMailbox routes each user to the matching
 * connection, and Dispose logs both off, warning when it runs on a thread other than the one that
 * ran Initialize.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using TELLERA.Components.Mail;
using TELLERA.Components.Synchronization.Directory;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Synchronization/storage provider for Exchange mailbox.
    /// This class uses Extended MAPI to communicate with Exchange
    /// </summary>
	public class MapiMailboxProvider : SyncProviderBase, IMailboxSyncProvider, IMailServerAttributeProvider
	{
        static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(MapiMailboxProvider));

        /// <summary>
        /// Passed as the flags argument of every Logon call in this class, both for the kept
        /// connections and for the throwaway validation connection.
        /// </summary>
        private const uint MAPI_NT_SERVICE = 0x00010000;

        /// <summary>
        /// Upper bound on Logon tries per profile, shared by Initialize and ValidateProfileLogon; a
        /// COM failure on the last try ends the loop.
        /// </summary>
        private const int MAX_LOGON_ATTEMPTS = 3;

        /// <summary>
        /// Set during Initialize from the ROT connection when that profile is enabled, otherwise
        /// from the ROH connection; stays null until a logon succeeds.
        /// </summary>
        public IMailServerAttribute MailServerAttribute
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Decided by CheckProfilesConfiguration; every later use of _connROT is guarded by this
        /// flag, so the connection is only created and touched when it is true.
        /// </summary>
        public bool ROTProfileEnabled
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Same role as ROTProfileEnabled, but for _connROH and the RPC over HTTP/S profile.
        /// </summary>
        public bool ROHProfileEnabled
        {
            get;
            protected set;
        }
        
        // Connection to the mailbox.
        private MapiWrapper.IMapiConnection _connROT = null;
        /// <summary>
        /// Second connection, used for mailboxes not on a pre-Exchange 2013 server; null when the
        /// ROH profile is disabled or after Dispose.
        /// </summary>
        private MapiWrapper.IMapiConnection _connROH = null;

        /// <summary>
        /// Makes Dispose run its logoff and release work at most once per instance.
        /// </summary>
        private bool _isDisposed = false;

        //COMBugFix: Needs to be destroyed at the same thread it was created.
        //According to COM standards can't be called from other thread. It will cause Exchnage/Outlook to crash.

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();
        /// <summary>
        /// Native thread id recorded by Initialize; -1 means no connection has been created yet or
        /// Dispose has already reset it.
        /// </summary>
        private int _mapiConnectionThreadId = -1;

        /// <summary>
        /// One counter per thread, shared by every instance used on that thread; ThreadInitialize
        /// and ThreadUninitialize treat it as a nesting depth.
        /// </summary>
        [ThreadStatic]
        static int _mapiConnectionInit = 0;

        /// <summary>
        /// Only reports connections that were never released through Dispose; it does not log off
        /// or release them itself.
        /// </summary>
        ~MapiMailboxProvider()
        {
            if (ROTProfileEnabled && _connROT != null)
            {
                logger.Warn("MapiMailboxProvider - Rpc over Tcp has not been Disposed()");
            }

            if (ROHProfileEnabled && _connROH != null)
            {
                logger.Warn("MapiMailboxProvider - Rpc over Http/s has not been Disposed()");
            }
        }

        // ISyncProvider

        public override void Initialize(IProviderManager pm, ProviderDesc desc, ProviderConfig config)
        {
            // The base class initializes first, so the provider config is already handed over
            // before the MAPI setup below runs.
            base.Initialize(pm, desc, config);

            // A value other than -1 means Initialize already ran on this instance without an
            // intervening Dispose; the call only warns and overwrites the recorded thread id.
            if (_mapiConnectionThreadId != -1)
            {
                logger.Warn("CMapiConnectionClass already created on native thread " + GetCurrentThreadId());
            }
            _mapiConnectionThreadId = GetCurrentThreadId();
            
            // The cast throws InvalidCastException if the caller passes any other ProviderConfig
            // type.
            MapiProviderConfig mapiConfig = (MapiProviderConfig)config;
            
            // Sets both profile flags and throws if neither profile is usable, so at least one of
            // the blocks below always runs.
            CheckProfilesConfiguration(mapiConfig);
            
            if (this.ROTProfileEnabled)
            {
                this._connROT = new MapiWrapper.CMapiConnectionClass();
                
                // Counts failed tries; it only reaches MAX_LOGON_ATTEMPTS when every try threw,
                // because a success breaks out of the loop first.
                int logonAttempt = 0;
                for (int i = 0; i < MAX_LOGON_ATTEMPTS; i++)
                {
                    try
                    {
                        logger.Debug("Attempt # " + (i + 1) + " to logon via profile: " + mapiConfig.Profile);
                        this._connROT.Logon(mapiConfig.Profile, MAPI_NT_SERVICE);
                        
                        // Built inside the try, so a COMException from this constructor also
                        // counts as a failed attempt and leads to another Logon on the same
                        // connection.
                        this.MailServerAttribute = new MapiMailServerAttribute(this._connROT);
                        logger.Debug("Attempt # " + (i + 1) + " to logon via profile: " + mapiConfig.Profile + " was successful");
                    }
                    catch (System.Runtime.InteropServices.COMException ce)
                    {
                        logger.Error("Unable to logon to MAPI using ROT profile '" + mapiConfig.Profile + "' [" + MapiErrors.ErrorText(ce.ErrorCode) + "]");
                        logonAttempt++;
                        continue;
                    }
                    // Reached only when Logon and the attribute construction both succeed; the COM
                    // catch above skips it with continue.
                    break;
                }

                // Example: all three tries throw, so logonAttempt is 3 and Initialize throws
                // before the ROH profile is tried at all.
                if (logonAttempt == MAX_LOGON_ATTEMPTS)
                {
                    throw new System.ApplicationException("Unable to logon to MAPI using ROT profile '" + mapiConfig.Profile);
                }
            }

            if (this.ROHProfileEnabled)
            {
                this._connROH = new MapiWrapper.CMapiConnectionClass();
                
                int logonAttempt = 0;
                for (int i = 0; i < MAX_LOGON_ATTEMPTS; i++)
                {
                    try
                    {
                        logger.Debug("Attempt # " + (i + 1) + " to logon via profile: " + mapiConfig.ROHProfile);
                        this._connROH.Logon(mapiConfig.ROHProfile, MAPI_NT_SERVICE);
                        logger.Debug("Attempt # " + (i + 1) + " to logon via profile: " + mapiConfig.ROHProfile + " was successful");
                        
                        // When ROT is also enabled, MailServerAttribute already comes from the ROT
                        // connection, so ROH only supplies it in an ROH-only setup.
                        if (!this.ROTProfileEnabled)
                        {
                            this.MailServerAttribute = new MapiMailServerAttribute(this._connROH);
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException ce)
                    {
                        logger.Error("Unable to logon to MAPI using ROH profile '" + mapiConfig.ROHProfile + "' [" + MapiErrors.ErrorText(ce.ErrorCode) + "]");
                        logonAttempt++;
                        continue;
                    }
                    break;
                }

                // Failing ROH leaves a ROT connection that was already logged on, and Initialize
                // still throws.
                if (logonAttempt == MAX_LOGON_ATTEMPTS)
                {
                    throw new System.ApplicationException("Unable to logon to MAPI using ROH profile '" + mapiConfig.ROHProfile);
                }
            }
        }

        private void CheckProfilesConfiguration(MapiProviderConfig mapiConfig)
        {
            ExchangeEnvironmentData exchangeADData;
            // Everything in this method depends on which Exchange versions the environment data
            // reports, so a missing result stops configuration outright.
            exchangeADData = ExchangeEnvironmentData.LoadExchangeEnvironmentData();

            if (exchangeADData == null)
            {
                throw new System.ApplicationException("ExchangeEnvironmentData is null. Unable to determine Exchange servers that are installed. This results in our inability to configure the proper MAPI profile for connecting to mailboxes.");
            }

            // ROT needs three conditions: a pre-Exchange 2013 server in the environment, a
            // non-empty Profile name in the config, and a registry entry that exists and does not
            // disable the profile.
            if (exchangeADData.PreExchange2013Found && (!String.IsNullOrEmpty(mapiConfig.Profile)))
            {
                MAPIProfileROTConfigurationData rotConfig = MapiProfileRegistryData.LoadROTConfigurationFromRegistry();
                
                if (rotConfig != null && !rotConfig.DisableProfile)
                {
                    this.ROTProfileEnabled = true;
                    logger.Debug("ROT profile is enabled");
                }
                else
                {
                    // This branch is taken both when the registry entry is missing and when it has
                    // DisableProfile set, although the log text mentions only the null case.
                    this.ROTProfileEnabled = false;
                    logger.Debug("ROT Configuration is null in the registry, ROT profile is disabled");
                }
            }
            else
            {
                this.ROTProfileEnabled = false;
                logger.Debug("ROT profile is disabled");
            }

            // ROH mirrors the ROT rules, using Exchange2013Found, the ROHProfile name and the ROH
            // registry entry.
            if (exchangeADData.Exchange2013Found && (!String.IsNullOrEmpty(mapiConfig.ROHProfile)))
            {
                MAPIProfileROHConfigurationData rohConfig = MapiProfileRegistryData.LoadROHConfigurationFromRegistry();
                
                if (rohConfig != null && !rohConfig.DisableProfile)
                {
                    this.ROHProfileEnabled = true;
                    logger.Debug("ROH profile is enabled");
                }
                else
                {
                    this.ROHProfileEnabled = false;
                    logger.Debug("ROH Configuration is null in the registry, ROH profile is disabled");
                }
            }
            else
            {
                this.ROHProfileEnabled = false;
                logger.Debug("ROH profile is disabled");
            }

            // Example: only Exchange 2013 is found but ROHProfile is empty, so both flags end up
            // false and configuration fails here.
            if (!this.ROTProfileEnabled && !this.ROHProfileEnabled)
            {
                 throw new System.ApplicationException("Both MAPI profiles are NOT enabled. Please properly configure the MAPI profile to connect to mailboxes.");
            }
        }
        
        /// <summary>
        /// Calls nest per thread: only the first call on a thread, with the counter at 0,
        /// initializes MAPI on the enabled connections, and later calls only raise the counter.
        /// </summary>
        public void ThreadInitialize()
        {
            // Initialize COM for current thread only once
            if (_mapiConnectionInit == 0)
            {
                // These calls use the connection objects created in Initialize, so Initialize must
                // already have run on this instance.
                if (ROTProfileEnabled)
                {
                    _connROT.InitializeMapi();
                }

                if (ROHProfileEnabled)
                {
                    _connROH.InitializeMapi();
                }
            }
            else
            {
                logger.Warn("CMapiConnectionClass already initialized on native thread " + GetCurrentThreadId());
            }

            _mapiConnectionInit++;
        }

        public void ThreadUninitialize()
        {
            // An unmatched call is logged and ignored, so the counter never goes below zero.
            if (_mapiConnectionInit == 0)
            {
                logger.Warn("CMapiConnectionClass not initialized on native thread " + GetCurrentThreadId());
                return;
            }

            // Example: two ThreadInitialize calls leave the count at 2; the first
            // ThreadUninitialize drops it to 1 and does nothing, and the second drops it to 0 and
            // uninitializes MAPI.
            _mapiConnectionInit--;

            // Ensure uninitialization
            if (_mapiConnectionInit == 0)
            {
                if (ROTProfileEnabled)
                {
                    _connROT.UninitializeMapi();
                }

                if (ROHProfileEnabled)
                {
                    _connROH.UninitializeMapi();
                }
            }
        }

		/// <summary>
		/// Because _isDisposed is set after the try block, the instance counts as disposed even if
		/// a logoff throws.
		/// </summary>
		protected override void Dispose(bool isDisposing)
		{
			if (_isDisposed)
				return;

            // Logoff from session
            if (this._connROT != null || this._connROH != null) //null means error creating CMapiConnectionClass
            {
                try
                {
                    // A thread mismatch is only logged; the logoff still runs on the current
                    // thread.
                    if (_mapiConnectionThreadId != GetCurrentThreadId())
                    {
                        logger.Warn("CMapiConnectionClass not created on native thread " + GetCurrentThreadId());
                    }

                    if (this._connROT != null)
                    {
                        // Logoff comes before the COM reference is released, and the field is
                        // nulled afterwards so the finalizer does not warn about it.
                        this._connROT.Logoff();
                        // Release
                        TELLERA.Components.Interop.ComScope.Create(this._connROT).Dispose();
                        this._connROT = null;
                        logger.Debug("Completed logging off and completed calling ReleaseComObject on the ROT MapiConnection");
                    }
                    
                    if (this._connROH != null)
                    {
                        this._connROH.Logoff();
                        // Disposing a ComScope created over the connection is the release step
                        // that the following debug line reports as ReleaseComObject.
                        TELLERA.Components.Interop.ComScope.Create(this._connROH).Dispose();
                        this._connROH = null;
                        logger.Debug("Completed logging off and completed calling ReleaseComObject on the ROH MapiConnection");
                    }
                    
                    // Reset
                    _mapiConnectionThreadId = -1;
                }
                catch (COMException ce)
                {
                    // A COMException from the ROT logoff skips the ROH logoff and the thread id
                    // reset, because both follow it in the same try block.
                    logger.Warn("Error during logoff [" + MapiErrors.ErrorText(ce.ErrorCode) + "]", ce);
                }
            }  

            _isDisposed = true;

			// The base Dispose still runs after a failed logoff, because the COM catch only logs.
			base.Dispose(isDisposing);
		}

		// IMailboxSyncProvider
        public IMailboxSyncSession ConnectToMailbox(UserAccount user)
        {
            IMailboxSyncSession mapiSyncSession = null;
            // A user whose server version is unknown gets no session; the method returns null
            // instead of guessing a connection.
            if (!user.OnPreExchange2013Server.HasValue)
            {
                logger.Error("Unable to determine whether the mailbox is located on Pre-Exchange 2013 or not for user: " + user.DisplayName);
                return null;
            }
            
            // Pre-Exchange 2013 mailboxes only use the ROT connection and the others only use ROH;
            // there is no fallback to the other connection, and a disabled profile yields null.
            if (user.OnPreExchange2013Server.Value)
            {
                if (this.ROTProfileEnabled)
                {
                    logger.Debug(String.Format(@"User '{0}' mailbox is located on Pre-Exchange2013 server. Connecting via Rpc over Tcp.", user.DisplayName));
                    mapiSyncSession = this.ConnectToMailboxForProfile(this._connROT, user);
                    logger.Debug("Connected to " + user.DisplayName + " via Rpc over Tcp");
                }
                else
                {
                    logger.Warn(String.Format("ROT profile is not enabled or configured. This is preventing the application to connect to user '{0}' mailbox", user.DisplayName));
                }
            }
            else if (user.OnPreExchange2013Server != null && !user.OnPreExchange2013Server.Value)
            {
                if (this.ROHProfileEnabled)
                {
                    logger.Debug(String.Format(@"User '{0}' mailbox is NOT located on Pre-Exchange2013 server. Connecting via Rpc over Http/s.", user.DisplayName));
                    mapiSyncSession = this.ConnectToMailboxForProfile(this._connROH, user);
                    logger.Debug("Connected to " + user.DisplayName + " via Rpc over Http/s.");
                }
                else
                {
                    logger.Warn(String.Format("ROH profile is not enabled or configured. This is preventing the application to connect to user '{0}' mailbox", user.DisplayName));
                }
            }

            // Null here means the version was unknown, the matching profile was disabled, or
            // ConnectToMailboxForProfile failed.
            return mapiSyncSession;
        }
        
        /// <summary>
        /// Opens the mailbox through the given connection, trying the user's MailboxLocation as the
        /// store first and then a store DN built from the home server name; it returns null on any
        /// failure instead of throwing.
        /// </summary>
        private IMailboxSyncSession ConnectToMailboxForProfile(MapiWrapper.IMapiConnection profile, UserAccount user)
        {
            IMailboxSyncSession mapiSyncSession;
            MapiWrapper.IMailbox mapiMailbox = null;
            string mailboxDN = user.MailboxID;
            string storeDN = user.MailboxLocation;

            try
            {
                logger.Debug(String.Format(@"Calling OpenMailbox for mailboxDN '{0}' using storeDN '{1}'", mailboxDN, storeDN));
                // Any exception here is caught and logged; mapiMailbox stays null, which sends
                // control to the fallback below.
                mapiMailbox = profile.OpenMailbox(storeDN, mailboxDN);
                logger.Debug(String.Format(@"OpenMailbox for mailboxDN '{0}' using storeDN '{1}' was successful.", mailboxDN, storeDN));
            }
            catch (COMException ce)
            {
                logger.Error("Unable to connect to mailboxDN " + mailboxDN + " using storeDN " + storeDN + " [" + MapiErrors.ErrorText(ce.ErrorCode) + "]", ce);
            }
            catch (Exception exception)
            {
                logger.Error("Unable to connect to mailboxDN " + mailboxDN + " using storeDN " + storeDN, exception);
            }
            // If the previous call failed, try again and use the mailboxDBDN. If this
            // fails, well, there is no thing we can do about it.
            if (mapiMailbox == null)
            {
                // Example: a home server display name of EX01 gives
                // "/cn=Configuration/cn=Servers/cn=EX01/cn=Microsoft Private MDB".
                string mailboxDbDN = "/cn=Configuration/cn=Servers/cn=" + user.HomeServerDisplayName + "/cn=Microsoft Private MDB";

                logger.Info(string.Format("Will try to open mailboxDN '{0}' using mailboxDbDN '{1}', home server display name '{2}'.", mailboxDN, mailboxDbDN, user.HomeServerDisplayName));
                try
                {
                    logger.Debug(String.Format(@"Calling OpenMailbox for mailboxDN '{0}' using mailboxDbDN '{1}'", mailboxDN, mailboxDbDN));
                    mapiMailbox = profile.OpenMailbox(mailboxDbDN, mailboxDN);
                    logger.Debug(String.Format(@"OpenMailbox for mailboxDN '{0}' using mailboxDbDN '{1}' was successful.", mailboxDN, mailboxDbDN));
                }
                catch (COMException ce)
                {
                    logger.Error("Unable to connect to mailboxDN " + mailboxDN + " using mailboxDbDN " + mailboxDbDN + " [" + MapiErrors.ErrorText(ce.ErrorCode) + "]", ce);
                    return null;
                }
                catch (Exception exception)
                {
                    logger.Error("Unable to connect to mailboxDN " + mailboxDN + " using mailboxDbDN " + mailboxDbDN, exception);
                    return null;
                }
            }

            try
            {
                // The session receives the connection as well as the mailbox; a failing
                // constructor is logged and turned into a null result.
                mapiSyncSession = new MapiMailboxSession(profile, mapiMailbox, user.DisplayName);
            }
            catch (Exception exception)
            {
                logger.Error("Unable to create session for " + mailboxDN, exception);
                return null;
            }
            logger.Debug("Connected to " + user.DisplayName);
            
            return mapiSyncSession;
        }

        /// <summary>
        /// Applies the same routing rule as ConnectToMailbox but opens nothing; message is only
        /// written on a false result and keeps its incoming value when the method returns true.
        /// </summary>
        public bool CheckUserAgainstConfiguredMAPIProfile(UserAccount user, ref string message)
        {
            if (!user.OnPreExchange2013Server.HasValue)
            {
                message = "Unable to identify whether the location of the user mailbox is on Pre-Exchange2013 or Exchange2013. User: " + user.DisplayName;
                return false;
            }
            
            // When the first check fails, the else branch below runs only for users not on a
            // pre-Exchange 2013 server.
            if (user.OnPreExchange2013Server.Value && !this.ROTProfileEnabled)
            {
                message = "Rpc over Tcp MAPI profile is not configured. Without the proper MAPI profile being configured, we will not be able to connect to pre-Exchange2013 mailbox for user: " + user.DisplayName;
                logger.Warn(message);
                return false;
            }
            else if (!user.OnPreExchange2013Server.Value && !this.ROHProfileEnabled)
            {
                message = "Rpc over Http/s MAPI profile is not configured. Without the proper MAPI profile being configured, we will not be able to connect to the mailbox for user: " + user.DisplayName;
                logger.Warn(message);
                return false;
            }

            return true;
        }

        // Tests connection to the sync provider. 
        // Returns null if successful and the error message if failed.
        public override string ValidateConfiguration(ProviderConfig config)
        {
            // CheckProfilesConfiguration sets the profile flags on this instance as a side effect
            // and throws if neither profile is usable, so validation can fail with an exception
            // and not only with a returned message.
            MapiProviderConfig mapiConfig = (MapiProviderConfig)config;
                        
            CheckProfilesConfiguration(mapiConfig);

            string message = string.Empty;

            if (ROTProfileEnabled)
            {
                 // ValidateProfileLogon returns an empty string on success, so message stays empty
                 // when the ROT profile logs on.
                 message += ValidateProfileLogon(mapiConfig.Profile);
            }

            // The newline separates a ROT error from any ROH error appended after it; it is added
            // even when ROH is disabled.
            if (!String.IsNullOrEmpty(message))
            {
                message += "\n";
            }

            if (ROHProfileEnabled)
            {
                message += ValidateProfileLogon(mapiConfig.ROHProfile);
            }
             
            if (!String.IsNullOrEmpty(message))
            {
                return message;   // Validation failed, connection error is returned
            }

            // Callers treat null as success and any string as the error text.
            return null; // Validation passed
        }

        // Validates the integrity of a MAPI profile
        public static string ValidateProfileLogon(string profileName)
        {
            MapiWrapper.CMapiConnectionClass conn;
            try
            {
                conn = new MapiWrapper.CMapiConnectionClass();
            }
            catch (Exception exception)
            {
                // Failure to create the COM class is reported as an installation problem, using
                // the brand product name in the text.
                logger.Error("Can't create CMapiConnectionClass", exception);
                string message = string.Format("{0} synchronization components for Exchange are not installed properly. Please re-install {0}.", TELLERA.Components.Utils.Brander.GetBrandProductName());
                return message;
            }

            // The ComScope disposal runs on every exit from this block, including the early
            // success return.
            using (IDisposable exclude = TELLERA.Components.Interop.ComScope.Create(conn))
            {
                string message = string.Empty;

                for (int attempt = 0; attempt < MAX_LOGON_ATTEMPTS; attempt++)
                {
                    try
                    {
                        logger.Debug("Attempt # " + (attempt + 1) + " to logon using profile: " + profileName);

                        // Logon and Logoff both sit inside the try, so a failing Logoff also
                        // counts as a failed attempt.
                        conn.Logon(profileName, MAPI_NT_SERVICE);

                        conn.Logoff();

                        logger.Debug("Attempt # " + (attempt + 1) + " to logon using profile: " + profileName + " was successful");
                        return string.Empty; // Validation passed
                    }
                    catch (COMException ce)
                    {
                        // Each failure overwrites message, so after three failures the text
                        // returned is the one from the last attempt.
                        message = string.Format("Unable to login to Exchange using profile: '{0}'", profileName);
                        logger.Error(message + " " + MapiErrors.ErrorText(ce.ErrorCode), ce);
                    }
                    catch (Exception e)
                    {
                        message = string.Format("Unable to login to Exchange, please make sure that the MAPI profile: '{0}' is setup properly", profileName);
                        logger.Error(message, e);
                    }
                }

                return message; // Validation failed        
            }
        }
	}
}

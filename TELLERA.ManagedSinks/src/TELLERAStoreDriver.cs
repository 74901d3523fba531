/*
 * Implements an SMTP store driver exposed as a COM event sink. Init reads registry parameters,
 * builds the shared state and starts a six-hourly capture-mode check. LocalDelivery wraps each
 * message in a StoreDriverReplicationMessage and processes it, and PrepareForShutdown stops the
 * timers and releases the server reference. Only the logger is set by the constructor, so most
 * fields stay null until Init succeeds. The capture mode starts as OnPremisesJournal and is
 * replaced by the timer callback from what the registration component loads. Incoming COM
 * references are released in the method that receives them, except the server, which is held until
 * PrepareForShutdown.
 */
namespace TELLERA.ManagedSinks
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    using log4net;

    using Microsoft.Exchange.Transport.EventInterop;
    using Microsoft.Exchange.Transport.EventWrappers;

    using TELLERA.Components;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Registration;
    using TELLERA.Components.Replication;
    using TELLERA.Components.Valdera;

    /// <summary>
    /// TELLERA Store driver. Implements two interfaces: ISMTPStoreDriver and IEventIsCacheable
    /// </summary>
    [Guid("D3917482-6D3B-4384-9E0F-7603E6FC8D8F")]
    [ComVisible(true)]
    public class TELLERAStoreDriver : ISMTPStoreDriver, IEventIsCacheable
    {
        //Exchange error codes
        public static int ERROR_SHUTDOWN_IN_PROGRESS = 1115;

        /// <summary>
        /// Init reason codes, and SMTP_TERM_ ones for PrepareForShutdown and Shutdown; the code
        /// here only logs dwReason and never branches on it.
        /// </summary>
        public const int SMTP_INIT_VSERVER_STARTUP = 1;
        public const int SMTP_TERM_VSERVER_SHUTDOWN = 2;
        public const int SMTP_INIT_BINDING_CHANGE = 3;
        public const int SMTP_TERM_BINDING_CHANGE = 4;

        public const int PROP_FILE_HEADER = 0;

        private const int MILLISECONDS_IN_ONE_HOUR = 60 * 60 * 1000;
        /// <summary>
        /// Interval of the capture-mode check: 6 × 3,600,000 = 21,600,000 ms, six hours.
        /// </summary>
        private const int CUST_CAP_TIMER_INTERVAL = 6 * MILLISECONDS_IN_ONE_HOUR;

        // indicate if shutdown or not
        private bool m_stopSignalled;

        private uint m_dwInstance;

        private ISMTPServer m_server;
        /// <summary>
        /// Raw COM server object from Init; m_server is the same object cast to ISMTPServer, so
        /// only this reference is released at shutdown.
        /// </summary>
        private object m_pServer;

        private ComponentContext m_context;

        /// <summary>
        /// Vault box settings loaded in Init; their VBRegistration keys both m_cvbi and the
        /// capability lookups, and their Address goes into diagnostic messages.
        /// </summary>
        private VaultBoxParameters m_vbParameters;

        private StoreDriverParameters m_storeDriverParams;

        private ILog m_logger;

        // registry values
        private CustomerVaultBoxInformation m_cvbi;

        /// <summary>
        /// Heartbeat timer whose timestamps come from GetCurrentDate; PrepareForShutdown forces a
        /// final tick before disposing it.
        /// </summary>
        private MeasurementTimer m_isUpBeat;

        private int m_messagesProcessed;
        /// <summary>
        /// Runs CustomerCaptureModeChecker on a thread-pool thread, first at once and then every
        /// CUST_CAP_TIMER_INTERVAL.
        /// </summary>
        private Timer m_customerCapabilityCheckerTimer;
        private RegistrationComponent m_rc;

        /// <summary>
        /// Make this class cacheable
        /// </summary>
        public void IsCacheable()
        {
            m_logger.Debug("IEventIsCacheable::IsCacheable");
        }

        /// <summary>
        /// A storedriver has two modes of capturing: OnPremiseJournal or MessageCapture. (Default: OnPremiseJournal)
        /// Use OnPremiseJournal if OnPremiseJournaling is set to TRUE
        /// Use MessageCapture if CustomerCaptureMode is set to 2 or 3
        /// </summary>
        private TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE m_customerCaptureMode = TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE.OnPremisesJournal; 

        /// <summary>
        /// Logging is initialised before the logger is fetched so log4net already has its registry
        /// configuration; LogInitializer.Initialize catches its own exceptions.
        /// </summary>
        public TELLERAStoreDriver()
        {
            LogInitializer.Initialize();
            m_logger = LogManager.GetLogger(typeof(TELLERAStoreDriver));
        }
            
        /// <summary>
        /// Read by LocalDelivery for each message and replaced by the timer callback, so messages
        /// arriving after a check use the new mode.
        /// </summary>
        public TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE CustomerCaptureMode
        {
            get { return m_customerCaptureMode; }
            set { m_customerCaptureMode = value; }
        }

        /// <summary>
        /// Called when SMTP service starts. Loads the paramters from the registry
        /// </summary>
        /// <param name="dwInstance">virtual server instance</param>
        /// <param name="pBinding">COM object. Not used in this case</param>
        /// <param name="pServer">COM ISMTPServer interface</param>
        /// <param name="dwReason">reasons for the execution of this code. Look at the constants</param>
        /// <param name="ppStoreDriver">ISMTPStoreDriver interface</param>
        public void Init(uint dwInstance, object pBinding, object pServer, uint dwReason, out object ppStoreDriver)
        {
            try
            {
                m_logger.Debug(string.Format("Init with reason {0} and virtual server instance {1}", dwReason, dwInstance));
                // A null result stops initialisation: the out parameter is set to null and the
                // server references cleared, while the finally block still releases pBinding.
                m_storeDriverParams = StoreDriverParameters.LoadStoreDriverConfigurationData();

                if(m_storeDriverParams == null)
                {
                    m_logger.Debug("Could not load the store driver parameters values from registry");
                    m_pServer = null;
                    m_server = null;
                    ppStoreDriver = null;
                    return;
                }

                m_vbParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
                m_context = ComponentContext.newInstance();

                m_cvbi = new CustomerVaultBoxInformation(m_vbParameters.VBRegistration, -1);

                m_isUpBeat = new MeasurementTimer("StoreDriverHeartBeat", LoggingComponent.TYPE_HEART_BEAT_STORE_DRIVER, GetCurrentDate);

                m_dwInstance = dwInstance;
                if (pServer != null)
                {
                    m_pServer = pServer;
                    m_server = (ISMTPServer)m_pServer;
                }
                ppStoreDriver = this;
                // m_rc is assigned before the timer is created because the timer's due time is
                // zero, so the first callback can run at once and needs the component.
                this.m_rc = m_context.registrationComponent;
                
                m_customerCapabilityCheckerTimer = new Timer(CustomerCaptureModeChecker, null, 0, CUST_CAP_TIMER_INTERVAL);
            }
            catch (Exception e)
            {
                // Any failure after the parameters load reports no driver to the caller, even if
                // ppStoreDriver had already been set to this.
                m_logger.Error("Exception caught in store driver initialization.", e);
                ppStoreDriver = null;
                m_pServer = null;
                m_server = null;
            }
            finally
            {
                // pBinding is released on every path, including the early return for missing
                // parameters; it is never kept.
                if (pBinding != null)
                {
                    Marshal.ReleaseComObject(pBinding);
                }
            }
        }
        
        /// <summary>
        /// Compares the current capture mode with the one loaded for this vault box registration
        /// and adopts the loaded value, except that a switch from MessageCaptureLocal or
        /// MessageCaptureBoth to OnPremisesJournal is only warned about. For example,
        /// OnPremisesJournal to MessageCaptureLocal is adopted, while MessageCaptureBoth to
        /// OnPremisesJournal keeps MessageCaptureBoth. A failed load or a null component leaves the
        /// mode unchanged.
        /// </summary>
        private void CustomerCaptureModeChecker(object objectState)
        {
            try
            {                
                if (this.m_rc != null)
                {
                    // A false result leaves the mode as it is until the next timer tick tries
                    // again.
                    if (this.m_rc.LoadCustomerCapabilitiesByRegistrationKey(m_vbParameters.VBRegistration))
                    {
                        if (this.CustomerCaptureMode == this.m_rc.CustomerCapabilities.CustomerCaptureMode)
                        {
                            this.m_logger.Debug("No changes to OnPremisesJournaling & MESSAGE_CAPTURE_TYPE capabilities from TELLERA backend. Current CustomerCaptureMode: " + this.CustomerCaptureMode);
                        }
                        else
                        {
                            // special scenario for OnPremisesJournaling & MESSAGE_CAPTURE_TYPE capabilities
                            if ((this.CustomerCaptureMode == TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE.MessageCaptureLocal 
                                    || this.CustomerCaptureMode == TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE.MessageCaptureBoth) 
                                    && m_rc.CustomerCapabilities.CustomerCaptureMode == TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE.OnPremisesJournal)
                            {
                                // The mode is left unchanged, so this instance keeps message
                                // capture; only a new instance starts again from
                                // OnPremisesJournal.
                                this.m_logger.Warn("Currently, the storeDriver is configured to process journal report. To disable it, please restart the IIS and smtp service for the StoreDriver to read the new Customer capture mode setting.");
                            }
                            else
                            {
                                // Both branches adopt the loaded value; they differ only in the
                                // message logged.
                                if (this.CustomerCaptureMode == TELLERA.Datacenter.Services.Registration.CustomerCapabilities.CUST_CAPTURE_MODE.OnPremisesJournal)
                                {
                                    this.m_logger.Info("Journal report processing is enabled. CustomerCaptureMode: " + m_rc.CustomerCapabilities.CustomerCaptureMode);
                                    this.CustomerCaptureMode = m_rc.CustomerCapabilities.CustomerCaptureMode;
                                }
                                else
                                {
                                    this.m_logger.Info("Changes to OnPremisesJournaling & MESSAGE_CAPTURE_TYPE capabilities are detected. CustomerCaptureMode has changed from " + this.CustomerCaptureMode + " to " + m_rc.CustomerCapabilities.CustomerCaptureMode);
                                    this.CustomerCaptureMode = m_rc.CustomerCapabilities.CustomerCaptureMode;
                                }                                
                            }
                        }
                    }
                    else
                    {
                        m_logger.Error("Unable to get response from TELLERA Backend, CustomerCaptureMode remains unchanged: " + CustomerCaptureMode);
                    }
                }
                else
                {
                    this.m_logger.Error("RegistrationComponent is null, thus, unable to check OnPremisesJournaling & MESSAGE_CAPTURE_TYPE capabilities from TELLERA backend.");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, since one escaping a timer callback would
                // be unhandled on the thread pool.
                this.m_logger.Error(e);
            }
        }
        
        private string GetCurrentDate()
        {
            // Formats the current UTC time with the "r" (RFC 1123) pattern and invariant culture;
            // used by the heartbeat timer and its final tick in PrepareForShutdown.
            return DateTime.UtcNow.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        ///     This method is called to do cleanup work and reconstruct the overly-busy queues
        /// </summary>
        public void EnumerateAndSubmitMessages(IMailMsgNotify pNotify)
        {
            m_logger.Debug("EnumerateAndSubmitMessages");
            // No messages are enumerated here; the caller is told S_OK at once and the notify
            // object is then released.
            if(pNotify != null)
            {
                pNotify.Notify(ProtocolEventConstants.S_OK);
            }

            if (pNotify != null)
            {
                Marshal.ReleaseComObject(pNotify);
            }
        }
        
        /// <summary>
        /// Local Delivery on the message. This is the method that processes and examines the IMailMsgProperties of the message to
        /// upload it to the vault box. After this method is complete, we can set the status of the message.
        /// </summary>
        /// <param name="pMsg">The message to consider for delivery</param>
        /// <param name="dwRecipCount">recipient count</param>
        /// <param name="pdwRecipIndexes">Different recipients array</param>
        /// <param name="pNotify">IMailMsgNotify interface, that can help download and process the message.</param>
        public int LocalDelivery(MailMsg pMsg, uint dwRecipCount, uint[] pdwRecipIndexes, IMailMsgNotify pNotify)
        {
            // The outer try has no catch: if building the StoreDriverReplicationMessage throws,
            // the COM objects are still released but the exception reaches the caller and nothing
            // is returned.
            try
            {
                // The message is built with the capture mode read at this moment, regardless of a
                // timer update during processing.
                using (StoreDriverReplicationMessage sdmsg = new StoreDriverReplicationMessage(pMsg, this, this.CustomerCaptureMode))
                {
                    try
                    {
                        if (this.m_logger.IsDebugEnabled)
                        {
                            this.m_logger.Debug("Processing message " + sdmsg.ID + " from server " + sdmsg.ConnectionAddress);
                        }

                        // An exception from processing is caught below and only logged at debug
                        // level; the flag is then not assigned, and delivery is still reported as
                        // consumed.
                        sdmsg.ProcessedSuccessfully = sdmsg.ProcessMessage(m_storeDriverParams);
                        ++this.m_messagesProcessed;

                        if (this.m_logger.IsDebugEnabled)
                        {
                            this.m_logger.Debug("Done processing " + sdmsg.ID + ": " + (sdmsg.ProcessedSuccessfully ? "success" : "failure"));
                        }

                    }
                    catch (Exception ex)
                    {
                        this.m_logger.Debug("Error processing " + sdmsg.ID, ex);
                    }
                }
            }
            finally
            {
                // Both COM references are released whatever happened, so the caller's objects are
                // not held after delivery.
                if (pMsg != null)
                {
                    Marshal.ReleaseComObject(pMsg);
                }

                if (pNotify != null)
                {
                    Marshal.ReleaseComObject(pNotify);
                }
            }
            
            m_logger.Debug("ISMTPStoreDriver::LocalDelivery finished");
            // The message is reported as consumed whether processing succeeded or failed.
            return ProtocolEventConstants.EXPE_S_CONSUMED;
        }

        /// <summary>
        /// Returns null for a null address or one shorter than three characters; any other address,
        /// such as "a@b", gets the single shared m_cvbi built in Init.
        /// </summary>
        internal CustomerVaultBoxInformation GetCustomerVaultBoxInformation(string smtpAddress)
        {
            if (smtpAddress == null || smtpAddress.Length < 3)
            {
                return null;
            }
            return m_cvbi;
        }

        internal CustomerVaultBoxInformation GetCustomerVaultBoxInformation()
        {
            return m_cvbi;
        }

        /// <summary>
        /// Called when the service is stopped.
        /// </summary>
        /// <param name="dwReason">The reason for shutting down. Look at the condition constants SMTP_TERM_* for specifics</param>
        public void PrepareForShutdown(uint dwReason)
        {
            m_logger.Info("Preparing for shutting down with reason " + dwReason);

            // m_stopSignalled makes repeated calls return early, so the heartbeat and timer are
            // disposed at most once.
            if(m_stopSignalled)
            {
                m_logger.Info("Shutdown in progress ...");
                return;
            }


            try
            {
                m_logger.Info("Preparing for shutdown");
                m_stopSignalled = true;

                if(m_isUpBeat != null)
                {
                    // A final heartbeat tick is forced with the current time before the timer is
                    // disposed.
                    m_isUpBeat.ForceTimerTick(GetCurrentDate());
                    m_isUpBeat.Dispose();
                    m_isUpBeat = null;
                }

                if (m_customerCapabilityCheckerTimer != null)
                    m_customerCapabilityCheckerTimer.Dispose();
            }
            catch (Exception e)
            {
                m_logger.Error("Exception while shutting down server", e);
            }
            finally
            {
                // The server reference is released and both fields cleared even when the disposal
                // above throws.
                if(m_pServer != null)
                {
                    Marshal.ReleaseComObject(m_pServer);
                }
                m_pServer = null;
                m_server = null;
            }
        }

        /// <summary>
        /// Auto called after PrepareForShutdown
        /// </summary>
        /// <param name="dwReason"></param>
        public void Shutdown(uint dwReason)
        {
            m_logger.Info("Shutting down the store driver with reason " + dwReason);
        }

        internal void ReportDiagnosticMessage(CustomerVaultBoxInformation cvbi, string address, string msgTag)
        {
            // Uses the registration key of the given information and the vault box address from
            // Init; a null cvbi logs an error and sends nothing.
            if(cvbi != null)
                m_context.logComponent.LogDiagnosticMessage(cvbi.RegistrationKey, msgTag.ToString(), "Store Driver", m_vbParameters.Address, DateTime.UtcNow.ToString("r"));
            else
                m_logger.Error("No customer vault box information for this diagnostic message");
        }
    }
}

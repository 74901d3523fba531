using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Appender;
using TELLERA.Components.Registration;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.LogService;
using TELLERA.Datacenter.Services.Logging;

namespace TELLERA.Components.Logging
{
    /// <summary>
    /// Reports to the Datacenter's log service (messages, errors, diagnostic message stages, vault
    /// box status, information requests) and finds the local log4net files for upload.
    /// </summary>
    public class LoggingComponent
    {
        /// <summary>
        /// Measurement type of the store driver's heartbeat (MeasurementTimer, StoreDriverMonitor).
        /// </summary>
        public const int TYPE_HEART_BEAT_STORE_DRIVER = 1;

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(LoggingComponent));
        private readonly RegistrationComponent m_registration;

        public LoggingComponent(RegistrationComponent registration, ILoggingService loggingService)
        {
            m_registration = registration;
            Service = loggingService;
        }

        public ILoggingService Service { get; private set; }

        public static void debug(string message)
        {
            s_logger.Debug(message);
        }

        /// <summary>
        /// Also written to the event log, since log4net may not be configured yet.
        /// </summary>
        public static void error(string message)
        {
            s_logger.Error(message);
            LogToEventViewer(message);
        }

        /// <summary>
        /// A failure to write the entry is swallowed: the callers report failures through it.
        /// </summary>
        public static void LogToEventViewer(string message)
        {
            try
            {
                ApplicationEventLogger.Error(Brander.GetBrandProductName(), message);
            }
            catch (Exception e)
            {
                s_logger.Debug("Unable to write to the event log", e);
            }
        }

        /// <summary>
        /// The files of the configured log4net file appenders, full paths.
        /// </summary>
        public static List<string> GetLogFiles()
        {
            return LogManager.GetRepository().GetAppenders().OfType<FileAppender>()
                .Select(appender => appender.File).Where(file => !string.IsNullOrEmpty(file)).Distinct().ToList();
        }

        /// <summary>
        /// Upload URL of the zipped logs of a sync run, beside the sync uploads:
        /// host/xfile/log/{key}/{serial}, the host being the web services URL without its last
        /// segment.
        /// </summary>
        public string GetLogFileUrl(string serial)
        {
            string wsUrl = m_registration.LocalRegistration.WebServicesUrl;
            string host = wsUrl.Substring(0, wsUrl.LastIndexOf('/'));
            return string.Format("{0}/xfile/log/{1}/{2}", host, m_registration.LocalRegistration.Key, serial);
        }

        public void log(string message)
        {
            log(m_registration.LocalRegistration.Key, message);
        }

        public void log(string registrationKey, string message)
        {
            Call(() => Service.log(registrationKey, message));
        }

        public void LogErrorToTELLERA(string registrationKey, string message)
        {
            log(registrationKey, message);
        }

        public void sendInformation(string registrationKey, string email, string message)
        {
            Call(() => Service.sendInformation(registrationKey, email, message));
        }

        public void SendVaultBoxStatus(string registrationKey, Dictionary<string, bool> status)
        {
            StatusEntry[] entries = status.Select(pair => new StatusEntry { name = pair.Key, status = pair.Value }).ToArray();
            Call(() => Service.sendVaultBoxStatus(registrationKey, entries));
        }

        /// <summary>
        /// Records that the diagnostic message id passed a stage (e.g. "Store Driver") on a machine.
        /// </summary>
        public void LogDiagnosticMessage(string registrationKey, string id, string stage, string machineName, string timeStamp)
        {
            Call(() => Service.storeActiveMailboxMessageStatus(registrationKey, id, stage, machineName, timeStamp));
        }

        /// <summary>
        /// As the other components do: on any exception disconnect, then rethrow.
        /// </summary>
        private void Call(Action call)
        {
            try
            {
                call();
            }
            catch
            {
                Service.Disconnect();
                throw;
            }
        }
    }
}

/*
 * Installs one process-wide handler for unhandled exceptions in the current AppDomain and logs
 * each exception through log4net. It can also report each exception to the backend through a
 * component context. A single instance, created by the static constructor, holds the registration
 * flag and the remote-logging settings, and the public static methods only act on that instance.
 * The handler reads the context and key only when an exception occurs, so calling the two-argument
 * registration after the handler is attached still changes where reports go.
 */
using System;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace TELLERA.Components.Utils
{
    public class TELLERAUnhandledExceptionHandler
    {
        static TELLERAUnhandledExceptionHandler s_instance = null;
        static ILog s_logger;

        bool m_handlerRegistered;
        ComponentContext m_cxt;
        string m_registrationKey;

        protected TELLERAUnhandledExceptionHandler()
        {
            m_cxt = null;
            m_registrationKey = null;
            m_handlerRegistered = false;
        }

        static TELLERAUnhandledExceptionHandler()
        {
            s_instance = new TELLERAUnhandledExceptionHandler();
            s_logger = LogManager.GetLogger(typeof(TELLERAUnhandledExceptionHandler));
        }

        public static void RegisterUnhandledExceptionHandler(ComponentContext context, string regKey)
        {
            s_instance.SetRemoteLogging(context, regKey);
            TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler();
        }

        public static void RegisterUnhandledExceptionHandler()
        {
            // The flag keeps repeated calls from attaching the handler again, which would log
            // every exception more than once.
            if (!s_instance.m_handlerRegistered)
            {
                AppDomain.CurrentDomain.UnhandledException += 
                    new UnhandledExceptionEventHandler(s_instance.OnUnhandledException);

                s_instance.m_handlerRegistered = true;
            }
        }

        void SetRemoteLogging(ComponentContext context, string regKey)
        {
            m_cxt = context;
            m_registrationKey = regKey;
        }

        void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and need not be an Exception, so the else branch
            // logs its string form instead.
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                s_logger.Error("Unhandled exception", ex);
            }
            else
            {
                s_logger.Error("Unhandled exception: " + e.ExceptionObject);
            }

            // Remote reporting needs both values. A failure while reporting is caught and logged
            // locally, so the handler itself throws nothing further.
            if (m_cxt != null && m_registrationKey != null)
            {
                try
                {
                    m_cxt.logComponent.LogErrorToTELLERA(m_registrationKey, "Unhandled Exception in application " + Assembly.GetEntryAssembly() + "\n\n" + e.ExceptionObject);
                }
                catch (Exception loggingException)
                {
                    s_logger.Error("Unable to report unhandled exception to the backend", loggingException);
                }
            }
        }
    }
}

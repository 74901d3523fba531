/*
 * Writes messages to the Windows event log under the given source, one entry per call. The entry
 * type comes from the method: Error, Information for Debug, or Warning. The exception overload
 * writes two separate error entries.
 */
using System;
using System.Diagnostics;

namespace TELLERA.Components.Logging
{
    public static class ApplicationEventLogger
    {
        public static void Error(string source, string message, Exception ex)
        {
            Error(source, message);
            // The second entry joins the inner exception (empty text when null) with the outer
            // stack trace; the outer exception's own message is not written here.
            Error(source, ex.InnerException + "\r\n--- End of inner exception stack trace ---\r\n" + ex.StackTrace);
        }

        public static void Error(string source, string message)
        {
            EventLog.WriteEntry(source, message, EventLogEntryType.Error);
        }

        public static void Debug(string source, string message)
        {
            EventLog.WriteEntry(source, message, EventLogEntryType.Information);
        }

        public static void Warn(string source, string message)
        {
            EventLog.WriteEntry(source, message, EventLogEntryType.Warning);
        }
    }
}

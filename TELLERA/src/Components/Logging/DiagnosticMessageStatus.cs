using System;
using System.Text;

namespace TELLERA.Components.Logging
{
    /// <summary>
    /// A diagnostic message is one sent to "diagnostic-&lt;tag&gt;@..." to follow a message
    /// through the stages that report it (LoggingComponent.LogDiagnosticMessage); its replication
    /// files take the PREFIX.
    /// </summary>
    public static class DiagnosticMessageStatus
    {
        public const string PREFIX = "diag-";
        public const string ADDRESS_PREFIX = "diagnostic-";

        /// <summary>
        /// True for a diagnostic address with a tag; the tag is appended to msgTag.
        /// </summary>
        public static bool IsDiagnosticMessage(string address, StringBuilder msgTag)
        {
            int at = address == null ? -1 : address.IndexOf('@');
            if (at <= ADDRESS_PREFIX.Length || !address.StartsWith(ADDRESS_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            msgTag.Append(address, ADDRESS_PREFIX.Length, at - ADDRESS_PREFIX.Length);
            return true;
        }
    }
}

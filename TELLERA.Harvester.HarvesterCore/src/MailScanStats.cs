using System;
using TELLERA.Components.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Base class for scan statistics; it keeps a combined scan status and formats a summary, and
    /// subclasses supply the message counts.
    /// </summary>
    [Serializable]
    public abstract class MailScanStats : IAccumulator<MailScanStatus>, IFormattable
    {
        public const string FORMAT_COUNTS = "counts";
        public const string FORMAT_FULL = "full";
        private MailScanStatus m_status = MailScanStatus.NotStarted;

        private string m_name;

        private string m_taskId;

        private int m_errors;

        private long m_id;

        protected MailScanStats()
        {
        }

        protected abstract string FormatCounts(IFormatProvider formatProvider);

        #region IAccumulator<MailScanStatus> Members

        /// <summary>
        /// Combines a new status with the current status,
        /// giving precedence to the worse status.
        /// </summary>
        /// <param name="newStatus"> The new status. </param>
        public void Add(MailScanStatus newStatus)
        {
            // Merges the statuses so that once a scan has completed, a later Completed or Failure
            // report turns into CompletedWithErrors. For example, Completed then Failure gives
            // CompletedWithErrors. A Processing report never moves a completed or failed status
            // back.
            switch (m_status)
            {
                case MailScanStatus.NotStarted: // Replace NotStarted with the new status.
                    m_status = newStatus;
                    break;
                // Once processing has started, NotStarted is ignored so the status cannot move
                // backward.
                case MailScanStatus.Processing: // Replace Processing with the new status, unless it's NotStarted.
                    if (newStatus != MailScanStatus.NotStarted)
                    {
                        m_status = newStatus;
                    }
                    break;
                case MailScanStatus.Completed: // Smooth transition from Completed to CompletedWithErrors.
                    if (newStatus == MailScanStatus.Failure || newStatus == MailScanStatus.CompletedWithErrors)
                    {
                        m_status = MailScanStatus.CompletedWithErrors;
                    }
                    break;
                // Failure falls through to this branch, so a Completed report after a Failure
                // changes the status to CompletedWithErrors, while a further Failure leaves it as
                // Failure.
                case MailScanStatus.Failure:
                case MailScanStatus.CompletedWithErrors: // Stay in CompletedWithErrors, unless Failure.
                    if (newStatus == MailScanStatus.Completed || newStatus == MailScanStatus.CompletedWithErrors)
                    {
                        m_status = MailScanStatus.CompletedWithErrors;
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the identifier of the scan.
        /// This isn't globally useful, so is not part of
        /// the MailScanStatus interface.
        /// </summary>
        /// <value> The identifier. </value>
        public virtual long Id
        {
            get { return m_id; }

            set { m_id = value; }
        }

        /// <summary>
        /// Gets or sets the task identifier. This isn't globally useful, so is not part of
        /// the MailScanStatus interface.
        /// </summary>
        /// <value> The task identifier. </value>
        public virtual string TaskId
        {
            get { return m_taskId; }

            set { m_taskId = value; }
        }

        /// <summary>
        /// Gets or sets the name. This isn't globally useful, so is not part of
        /// the MailScanStatus interface.
        /// </summary>
        /// <value> The name. </value>
        public virtual string Name
        {
            get { return m_name; }

            set { m_name = value; }
        }

        /// <summary>
        /// Gets or sets the status. This isn't globally useful, so is not part of
        /// the MailScanStatus interface.
        /// </summary>
        /// <value> The status. </value>
        public virtual MailScanStatus Status
        {
            get { return m_status; }

            set { m_status = value; }
        }

        /// <summary>
        /// Gets or sets the number of errors that occurred during processing. This isn't globally useful, so is not part of
        /// the MailScanStatus interface.
        /// </summary>
        /// <value> The errors. </value>
        public virtual int Errors
        {
            get { return m_errors; }

            set { m_errors = value; }
        }

        /// <summary>
        /// Throws for any enum value that is not listed, including values cast from integers.
        /// </summary>
        public static string InterpretScanStatus(MailScanStatus status)
        {
            switch (status)
            {
                case MailScanStatus.NotStarted:
                    return "not started";
                case MailScanStatus.Processing:
                    return "in progress";
                case MailScanStatus.CompletedWithErrors:
                    return "completed with faults";
                case MailScanStatus.Completed:
                    return "completed";
                case MailScanStatus.Failure:
                    return "failed";
                default:
                    throw new ArgumentException("scanStatus=" + status);
            }
        }

        #region IFormattable Members

        public string ToString(string format, IFormatProvider formatProvider)
        {
            string stats = FormatCounts(formatProvider);
            // The error note is added only when Errors is above zero, e.g. 3 errors adds ", errors
            // for 3 messages". That note ignores formatProvider and uses the current culture.
            if (Errors > 0)
            {
                stats += String.Format(", errors for {0:N0} messages", Errors);
            }

            // Only "counts" and "full" are accepted; any other format, including null, throws
            // ArgumentException.
            switch (format)
            {
                case FORMAT_COUNTS: // "counts"
                    return stats;

                case FORMAT_FULL:
                    switch (Status)
                    {
                        // NotStarted and Failure show only the status word, with no counts, e.g.
                        // "failed".
                        case MailScanStatus.NotStarted:
                        case MailScanStatus.Failure:
                            return InterpretScanStatus(Status);

                        case MailScanStatus.Processing:
                        case MailScanStatus.CompletedWithErrors:
                        case MailScanStatus.Completed:
                            // For example: "completed: visited 1,000 messages; marked 5 messages;
                            // imported 995 messages to datacenter;".
                            return InterpretScanStatus(Status) + ": " + stats;
                        default:
                            throw new ArgumentException(format);
                    }
                default:
                    throw new ArgumentException(format);
            }
        }

        #endregion
    }
}

/*
 * Adapts a scanned mail item to the replication message contract. Sender, recipients, dates,
 * subject and keys are read from the wrapped MailScanItem, while vault box information and the
 * mail server attribute come from the constructor. When content is requested, the item's MIME form
 * is written to a temporary file and then copied into the caller's stream line by line, through a
 * filter that drops Bcc headers and their folded continuation lines. SetPolicyTag must be called
 * before PolicyTag is read, or the tag stays zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using TELLERA.Components.IO;
using TELLERA.Components.Mail;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Valdera;
using TELLERA.Components.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
	internal class HarvesterReplicationMessage : ReplicationMessage
	{
		private const string MailSourceName = "Exchange";
		private const string MailExtractorName = "Harvester";

		public HarvesterReplicationMessage(MailScanItem item, CustomerVaultBoxInformation cvbi, IMailServerAttribute mailserverAttribute)
		{
			m_msgItem = item;
			m_cvbi = cvbi;
			MailServerAttribute = mailserverAttribute;
		}

		public override string EnvelopeSender
		{
			// Null-conditional: gives null when the item has no sender.
			get { return m_msgItem.Sender?.ID; }
		}

		public override string HeaderSender
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Yields the sender first, when present, then each recipient in order, with no
		/// deduplication.
		/// </summary>
		public override IEnumerable<ReplicationPrincipal> ReplicationPrincipals
		{
			get
			{
				if (m_msgItem.Sender != null)
					yield return m_msgItem.Sender;

				foreach (var rec in m_msgItem.Recipients)
					yield return rec;
			}
		}

		public override DateTime SentDate
		{
			get { return m_msgItem.Message.TimeSent; }
		}

		public override DateTime OriginalArrivalTime
		{
			get { return m_msgItem.Message.TimeReceived; }
		}

		public override string Subject
		{
			get { return m_msgItem.Message.Subject; }
		}
        /// <summary>
        /// Both overloads ignore any address and return the single vault box given at construction.
        /// </summary>
        public override CustomerVaultBoxInformation GetCustomerVaultBoxInformation(string smtpAddress)
        {
            return m_cvbi;
        }
        public override CustomerVaultBoxInformation GetCustomerVaultBoxInformation()
        {
            return m_cvbi;
        }

        protected override bool CanReplicateSender()
        {
            return true;
        }

        protected override bool IsJournalReportMessage()
        {
            return false;
        }

        protected override string SMTPID
        {
            get { return m_msgItem.Message.SMTPID; }
        }

        public override IEnumerable<string> Recipients
        {
            get
            {
                foreach (var rec in m_msgItem.Recipients)
                    yield return rec.SMTPAddress;
            }
        }

        /// <summary>
        /// Reports to the Datacenter's log service that the diagnostic message passed the Harvester.
        /// </summary>
        protected override void ReportDiagnosticMessage(CustomerVaultBoxInformation cvbi, string address, string msgTag)
        {
            // When cvbi is null nothing is reported, and only a local error is logged.
            if (cvbi != null)
                TELLERA.Components.ComponentContext.newInstance().logComponent.LogDiagnosticMessage(cvbi.RegistrationKey, msgTag, MailExtractorName, Environment.MachineName, DateTime.UtcNow.ToString("r"));
            else
                Logger.Error("No customer vault box information for this diagnostic message");
        }

        protected override void WriteContentStream(Stream stream, uint bufferSize)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			// GetTempFileName creates an empty file, so the FileMode.Open below succeeds. The
			// finally block deletes the file even when writing or copying throws.
			var tempFileName = Path.GetTempFileName();
			try
			{
				// The write stream is closed before the file is reopened for reading, so all MIME
				// content is flushed and visible to the copy.
				using (Stream tmp = new FileStream(tempFileName, FileMode.Open, FileAccess.Write))
					m_msgItem.Message.WriteMimeMessage(tmp);

				using (Stream tmp = new FileStream(tempFileName, FileMode.Open, FileAccess.Read))
				{
					// A fresh filter is created on every call because it keeps state across lines.
					// A reused instance would still be in Body state and would let Bcc headers
					// pass.
					var mailHeaderFilter = new BccMailHeaderFilter();
					// FilterLine returns false for Bcc header lines and their continuations.
					StreamCopier.Copy(tmp, stream, (int) bufferSize, mailHeaderFilter.FilterLine);
				}
			}
			finally
			{
				File.Delete(tempFileName);
			}

		}

		protected override string ReplicationFormat
		{
			get { return "systemid"; }
		}

		protected override string MailServerKey
		{
			get { return m_msgItem.Message.UniqueID; }
		}

		public void SetPolicyTag(int tag)
		{
			m_policyTag = tag;
		}

		protected override int PolicyTag
		{
			get { return m_policyTag; }
		}

        public override string GetExtractorName()
        {
            return MailExtractorName;
        }

        public override string GetSourceName()
        {
            // Falls back to "Exchange" when no server attribute was supplied.
            return MailServerAttribute != null ? MailServerAttribute.ServerName : MailSourceName;
        }

        public override string GetSourceVersion()
        {
            // An empty string is returned when the attribute is missing or the version lookup
            // throws. The zero version itself is never returned.
            var ver = new Version(0, 0, 0, 0);
            var strVer = string.Empty;
            try
            {
                if (MailServerAttribute != null)
                {
                    ver = MailServerAttribute.ServerVersion;
                    strVer = ExchangeServerVersion.GetFullFriendlyVersion(ver);
                }
                else
                {
                    Logger.Error("Error getting mail source version");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error getting mail source version", ex);
            }

            return strVer;
        }

		/// <summary>
		/// Works as a line-by-line state machine. Header passes lines until it meets a Bcc header
		/// or the blank separator. FilteredHeader rejects folded lines that start with whitespace.
		/// Body passes every line.
		/// </summary>
		private class BccMailHeaderFilter
		{
			private enum MailHeaderFilterState
			{
				Header,
				FilteredHeader,
				Body
			}

			private static readonly Regex PATTERN_FILTERED_HEADER = new Regex(@"^bcc:", RegexOptions.IgnoreCase);
			private static readonly Regex PATTERN_FOLDED_HEADER = new Regex(@"^\s+");
			/// <summary>
			/// Without Multiline, this matches an empty string or one holding only a trailing
			/// newline, which marks the end of the headers.
			/// </summary>
			private static readonly Regex PATTERN_HEADER_SEPARATOR = new Regex(@"^$");

			private MailHeaderFilterState m_state;

			public BccMailHeaderFilter()
			{
				m_state = MailHeaderFilterState.Header;
			}

			/// <summary>
			/// A null line returns false and leaves the state unchanged.
			/// </summary>
			public bool FilterLine(string content)
			{
				var result = false;
				if (content != null)
				{
					switch (m_state)
					{
						case MailHeaderFilterState.Header:
							result = HandleHeaderState(content);
							break;

						case MailHeaderFilterState.FilteredHeader:
							result = HandleFilteredHeaderState(content);
							break;

						case MailHeaderFilterState.Body:
							result = HandleBodyState(content);
							break;
					}
				}

				return result;
			}

			private bool HandleHeaderState(string content)
			{
				var result = false;
				if (content != null)
				{
					// Example: "BCC: a@x" matches case-insensitively, switches to FilteredHeader
					// and returns false.
					if (PATTERN_FILTERED_HEADER.IsMatch(content))
					{
						m_state = MailHeaderFilterState.FilteredHeader;
					}
					else if (PATTERN_HEADER_SEPARATOR.IsMatch(content))
					{
						m_state = MailHeaderFilterState.Body;
						result = true;
					}
					else
					{
						result = true;
					}
				}

				return result;
			}

			private bool HandleFilteredHeaderState(string content)
			{
				var result = false;
				// A continuation such as " b@y" keeps the FilteredHeader state and returns false,
				// so a multi-line Bcc header is dropped whole.
				if ((content != null) && !PATTERN_FOLDED_HEADER.IsMatch(content))
				{
					if (PATTERN_HEADER_SEPARATOR.IsMatch(content))
					{
						m_state = MailHeaderFilterState.Body;
						result = true;
					}
					else
					{
						// This line is handled as a new header and checked against the bcc pattern
						// again.
						m_state = MailHeaderFilterState.Header;
						// Because of this delegation, a second Bcc header directly after the first
						// is rejected as well.
						result = HandleHeaderState(content);
					}
				}

				return result;
			}

			private bool HandleBodyState(string content)
			{
				return true;
			}
		}

		private IMailServerAttribute MailServerAttribute { get; set; }

		private readonly MailScanItem m_msgItem;
		private readonly CustomerVaultBoxInformation m_cvbi;
		/// <summary>
		/// Zero until SetPolicyTag is called.
		/// </summary>
		private int m_policyTag;
	}
}

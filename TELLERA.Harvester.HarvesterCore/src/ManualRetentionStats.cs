/*
 * Counts messages classified by hand and messages sent to the datacenter, on top of the error
 * count from the base scan statistics, formats both counts for output, and merges another
 * instance's totals into this one through Add.
 */
using System;
using TELLERA.Components.Utils;

namespace TELLERA.Harvester.HarvesterCore
{
	/// <summary>
	/// Statistics for mail scanning.
	/// </summary>
	[Serializable()]
	public class ManualRetentionStats : MailScanStats, IAccumulator<ManualRetentionStats>
	{
		private int m_messageTagged;
		private int m_messagesImported;
		
		public virtual int MessagesImported
		{
			get{ return m_messagesImported; }
			set { m_messagesImported = value; }
		}

		public virtual int MessagesTagged
		{
			get { return m_messageTagged; }
			set { m_messageTagged = value; }
		}

		/// <summary>
		/// Supplies the count text for the base class; N0 adds group separators and drops decimals,
		/// so 1234 tagged messages show as 1,234 under an en-US provider.
		/// </summary>
		protected override string FormatCounts(IFormatProvider formatProvider)
		{
			return String.Format(formatProvider, "manual classified {0:N0} messages; sent {1:N0} messages to datacenter", MessagesTagged, MessagesImported);
		}

		/// <summary>
		/// Errors comes from the base class and is summed along with the two counters; a null stats
		/// throws on the first read.
		/// </summary>
		public void Add(ManualRetentionStats stats)
		{
			Errors += stats.Errors;
			MessagesImported += stats.MessagesImported;
			MessagesTagged += stats.MessagesTagged;
		}
	}
}

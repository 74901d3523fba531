namespace TELLERA.Harvester.HarvesterCore
{
	using System;

	/// <summary>
	/// Parameters every mail scan task shares: the provider it scans through, how often a failing
	/// mailbox is retried and how long the task waits before it runs again.
	/// </summary>
	[Serializable]
	public class HarvesterTaskParameters
	{
		public string MailScanProviderID
		{
			get { return m_mailScanProviderID; }
			set { m_mailScanProviderID = value; }
		}

		public int MaxRetries
		{
			get { return m_maxRetries; }
			set { m_maxRetries = value; }
		}

		public int BackoffRunDelayMinutes
		{
			get { return m_backoffRunDelayMinutes; }
			set { m_backoffRunDelayMinutes = value; }
		}

		public int NextRunDelayMinutes
		{
			get { return m_nextRunDelayMinutes; }
			set { m_nextRunDelayMinutes = value; }
		}

		private const int DEFAULT_MAX_RETRIES = 3;
		private const int DEFAULT_BACKOFF_RUN_DELAY_MINUTES = 10;
		private const int DEFAULT_NEXT_RUN_DELAY_MINUTES = 60;

		private string m_mailScanProviderID = string.Empty;
		private int m_maxRetries = DEFAULT_MAX_RETRIES;
		private int m_backoffRunDelayMinutes = DEFAULT_BACKOFF_RUN_DELAY_MINUTES;
		private int m_nextRunDelayMinutes = DEFAULT_NEXT_RUN_DELAY_MINUTES;
	}
}

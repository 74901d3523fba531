namespace TELLERA.Harvester.HarvesterCore
{
	using System;

	/// <summary>
	/// Parameters of the archiving task: besides the mail scan settings, how many days back the
	/// archive users' mail is scanned.
	/// </summary>
	[Serializable]
	public class ArchivingTaskParameters : HarvesterTaskParameters
	{
		public int RetentionPeriodDays
		{
			get { return m_retentionPeriodDays; }
			set { m_retentionPeriodDays = value; }
		}

		private const int DEFAULT_RETENTION_PERIOD_DAYS = 90;

		private int m_retentionPeriodDays = DEFAULT_RETENTION_PERIOD_DAYS;
	}
}

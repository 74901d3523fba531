/*
 * Serializable settings for the manual retention task, built on the shared harvester task
 * parameters. The defaults are MaxPartialScansBetweenFullScans 10, NextCycleDelayMinutes 180,
 * AlwaysDoFullScan off and WritePolicyId on.
 */
namespace TELLERA.Harvester.HarvesterCore
{
	using System;
	using TELLERA.Utils;
	using TELLERA.Utils.Collections;


	[Serializable]
	public class ManualRetentionTaskParameters : HarvesterTaskParameters
	{
		public int MaxPartialScansBetweenFullScans
		{
			get{ return m_maxScansBetweenFullScans; }
			set{ m_maxScansBetweenFullScans = value; }
		}

		public int NextCycleDelayMinutes
		{
			get{ return m_nextCycleDelayMinutes; }
			set{ m_nextCycleDelayMinutes = value; }
		}

		public bool AlwaysDoFullScan
		{
			get{ return m_alwaysDoFullScan; }
			set{ m_alwaysDoFullScan = value; }
		}

		public bool WritePolicyId
		{
			get { return m_writePolicyId; }
			set { m_writePolicyId = value; }
		}

		/// <summary>
		/// The field initializers apply these defaults to every new instance, and the setters
		/// accept any value, including zero or negatives.
		/// </summary>
		private const int MAX_SCANS_BETWEEN_FULLS = 10;
		private const int NEXT_CYCLE_DELAY_MINUTES = 180;

		private int m_maxScansBetweenFullScans = MAX_SCANS_BETWEEN_FULLS;
		private int m_nextCycleDelayMinutes = NEXT_CYCLE_DELAY_MINUTES;
		private bool m_alwaysDoFullScan = false;
		private bool m_writePolicyId = true;
	}
}

using System.Text;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	///  Counts objects we deal with.
	/// </summary>
	public class Counts
	{
		private int m_successCount;								// number of users for which we processed the items
		private int m_totalCount;								// total users
		private int m_objectCount;								// number of objects per user
		private int m_errorCount;								// errors

		private int m_notProcessedCount;						// number of items we did not process

		private string m_name;									// name of the items we are counting

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"></param>
		public Counts(string name)
		{
			m_name = name;
		}

		/// <summary>
		/// Increment the number of objects processed for each user
		/// </summary>
		/// <param name="val"></param>
		public void IncObjectCount(int val)
		{
			// Locking on this lets several threads add counts; the property setters below take no
			// lock.
			lock (this)
			{
				m_objectCount += val;
			}
		}

		/// <summary>
		/// Increment total count
		/// </summary>
		/// <param name="val"></param>
		public void IncTotalCount(int val)
		{
			lock (this)
			{
				m_totalCount += val;
			}
		}

		/// <summary>
		/// Increment success count
		/// Works much like the object count
		/// </summary>
		/// <param name="val"></param>
		public void IncSuccessCount(int val)
		{
			lock (this)
			{
				m_successCount += val;
			}
		}

		/// <summary>
		/// Increment error count.
		/// </summary>
		/// <param name="val"></param>
		public void IncErrorCount(int val)
		{
			lock (this)
			{
				m_errorCount += val;
			}
		}

		/// <summary>
		/// Number of objects skipped accross all users
		/// </summary>
		/// <param name="val"></param>
		public void IncNotProcessedCount(int val)
		{
			lock (this)
			{
				m_notProcessedCount += val;
			}
		}

		// simply expose all members
		public int SuccessCount
		{
			get { return m_successCount; }
			set { m_successCount = value; }
		}
		public int TotalCount
		{
			get { return m_totalCount; }
			set { m_totalCount = value; }
		}
		public int ObjectCount
		{
			get { return m_objectCount; }
			set { m_objectCount = value; }
		}
		public int ErrorCount
		{
			get { return m_errorCount; }
			set { m_errorCount = value; }
		}
		public int NotProcessedCount
		{
			get { return m_notProcessedCount; }
			set { m_notProcessedCount = value; }
		}

		#region ToString override to deal with logging

		/// <summary>
		/// Better log string for counts
		/// </summary>
		/// <returns>returns the status message for calenders or contacts, summarizing the calculations</returns>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder();

			s.AppendFormat("Successfully processed {0} {1} for {2} of {3} users", m_objectCount, m_name, m_successCount, m_totalCount);
			// This is the users neither succeeded nor erred, reported as having no changes; it is
			// negative if counts overlap and is then left out.
			int failureCount = m_totalCount - m_successCount - m_errorCount;
			if (failureCount > 0)
			{
				s.AppendFormat("; no changes found for {0} users", failureCount);
			}
			s.AppendFormat(". Encountered errors for {0} users.", m_errorCount);
			if (m_notProcessedCount > 0)
			{
				s.AppendFormat(" Skipped: {0} users.", m_notProcessedCount);
			}

			return s.ToString();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Are the counts all failures?
		/// </summary>
		public bool AreAllFailures
		{
			// A zero total is never all failures, even with zero errors.
			get { return ((m_totalCount > 0) && (m_errorCount == m_totalCount)); }
		}

		/// <summary>
		/// Do we have any errors?
		/// </summary>
		public bool HasErrors
		{
			get { return m_errorCount > 0; }
		}

		/// <summary>
		/// Is our error count above the threshhold, given as a percentage of the total count?
		/// </summary>
		/// <returns></returns>
		public bool IsErrorCountOverThreshold(int percentErrorsThreshold)
		{
			// check if the error is above the errors threshold
			int errorsThreashold = (m_totalCount * percentErrorsThreshold) / 100;
			return m_errorCount > errorsThreashold;
		}

		#endregion
	}
}

/*
 * Directory sync settings, each property bound to a registry value by name, with field
 * initializers giving the defaults. The directory task reads ChunkSize as the number of users per
 * queued chunk, uses DListEnabled to choose between sending distribution lists and only cleaning
 * them up, and stamps LastRunStartTime in UTC once backend polling ends.
 */
using System;
using TELLERA.Utils;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
	[SerializableAttribute()]
	public class DirectoryTaskParameters : TaskParameters
	{
		public static int DLIST_SEND_THRESHOLD = 1000;
		public static int DIRECTORY_SEND_THRESHOLD = 1000;

		/// <summary>
		/// The static thresholds are copied when an instance is built, so changing them later
		/// affects only instances created afterwards.
		/// </summary>
		int m_directorySendThreshold	= DIRECTORY_SEND_THRESHOLD;
		int m_dlistSendThreshold		= DLIST_SEND_THRESHOLD;
		int m_dlistEnabled				= 1;
		int m_dlistDiffEnabled			= 1;

		private DateTime m_lastRunStarTime = DateTime.MinValue;

		[RegistryElement("DirectorySendThreshold")]
		public int ChunkSize
		{
			get { return m_directorySendThreshold; }
			set {m_directorySendThreshold = value;}
		}
		
		[RegistryElement("DListEnabled")]
		public int DListEnabled
		{
			get { return m_dlistEnabled; }
			set {m_dlistEnabled = value;}
		}

		[RegistryElement("DListSendThreshold")]
		public int DListSendThreshold
		{
			get { return m_dlistSendThreshold; }
			set {m_dlistSendThreshold = value;}
		}

		[RegistryElement("DListDiffEnabled")]
		public int DListDiffEnabled
		{
			get { return m_dlistDiffEnabled; }
			set {m_dlistDiffEnabled = value;}
		}

		/// <summary>
		/// UTC start time of the last directory run.
		/// </summary>
		[RegistryElement("LastRunStartTime")]
		public DateTime LastRunStartTime
		{
			get { return m_lastRunStarTime;  }
			set { m_lastRunStarTime = value; }
		}
	}
}

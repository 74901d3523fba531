/*
 * Settings for running mailbox sync from several SyncManagers, bound to registry values by name.
 * The directory task refuses to run and returns NotRun when DistributedSync is 1 and isPrimary is
 * 0, and the defaults of 0 and 1 let it run.
 */
using System;
using System.IO;
using TELLERA.Components.Utils;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	/// Settings for a distributed mailbox sync
	/// </summary>
	[SerializableAttribute()]
	public class DistributedMailboxSyncData
	{
		const string SYNC_MANAGER_DISTRIBUTED_FOLDER_NAME =	@"SyncManager\DistributedSync";
		int m_distributedSync = 0;
		/// <summary>
		/// Defaults to SyncManager\DistributedSync under the branded folder in common application
		/// data.
		/// </summary>
		string m_distributedDirectory = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FileUtils.GetBrandNameFolder()), SYNC_MANAGER_DISTRIBUTED_FOLDER_NAME);
		int m_isPrimary = 1;

		[RegistryElement("DistributedDirectory")]
		public string DistributedDirectory
		{
			get { return m_distributedDirectory; }
			set { m_distributedDirectory = value; }
		}

		[RegistryElement("DistributedSync")]
		public int DistributedSync
		{
			get { return m_distributedSync; }
			set { m_distributedSync = value; }
		}

		[RegistryElement("IsPrimary")]
		public int isPrimary
		{
			get { return m_isPrimary; }
			set { m_isPrimary = value; }
		}
	}
}

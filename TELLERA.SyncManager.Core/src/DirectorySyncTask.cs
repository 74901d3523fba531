using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TELLERA.Components;
using TELLERA.Components.Config;
using TELLERA.Components.Database;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.DirectoryService;
using UserAccount = TELLERA.Components.Synchronization.Directory.UserAccount;
using TopologyData = TELLERA.Components.Synchronization.Directory.TopologyData;
using TELLERA.Utils;
using TELLERA.Utils.Collections;
using TELLERA.Utils.Registry;
using TELLERA.Utils.Registry.Serialization;
using log4net;
using System.IO;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	/// Reads the users and distribution lists from the directory and sends them to TELLERA
	/// </summary>
	public class DirectorySyncTask : TaskExecutor
	{
		#region UserRetrieverParms

		internal class UserRetrieverParms
		{
			public ReaderWriterQueue Queue { get; set; }
			public IDirectorySyncProvider Provider { get; set; }
			public string[] Attributes { get; set; }
			public Dictionary<string, DirectoryUser> UserCache { get; set; }
			public string CustomOffice365LDAPQuery { get; set; }

			/// <summary>
			/// Constructor
			/// </summary>
			public UserRetrieverParms(ReaderWriterQueue queue, IDirectorySyncProvider provider, string[] attributes, Dictionary<string, DirectoryUser> userCache, string customOffice365LDAPQuery)
			{
				Queue = queue;
				Provider = provider;
				Attributes = attributes;
				UserCache = userCache;
				CustomOffice365LDAPQuery = customOffice365LDAPQuery;
			}
		}

		#endregion

		SyncStatusData m_statusData;
		RunType m_runType;
		IThreadService m_threadService;

		/// <summary>
		/// The three messages are English defaults, replaced on each run by branded text when it is
		/// found.
		/// </summary>
		string m_waitingForTelleraToFinish = "Waiting for TELLERA to finish processing directory users ...";
		string m_sendingServerInfo = "Sending server information to TELLERA";
		string m_cannotAcceptDirectorySync = "TELLERA cannot accept a directory sync.  Affected users may be in the active state.";

		#region Constructor

		public DirectorySyncTask(TaskDesc desc,	TaskExecutorContext context, ITaskStatus status, IThreadService threadService) : base(desc, context, status)
		{
			m_threadService = threadService;
		}

		public DirectorySyncTask(TaskDesc desc,	TaskExecutorContext context, ITaskStatus status) : this(desc, context, status, new ThreadService())
		{
		}

		#endregion

		#region Properties

		private DirectoryTaskParameters TaskParameters
		{
			get { return (DirectoryTaskParameters)Desc.Parameters; }
		}

		public SyncStatusData StatusData
		{
			get { return m_statusData; }
		}

		private bool IsCloudEnabled { get; set; }

		private bool IsOffice365Enabled { get; set; }
		
		public void setLastSuccessfulDirSync(string dt)
		{
			try
			{
				ConfigManager configManager = ConfigManager.Instance;
				configManager.SetValue<string>("RECOVERY_COMPONENT", "lastSuccessfulBDBDirUpdate", dt);

			}
			catch (Exception ex)
			{
				// A failure to record the last sync time is logged and swallowed, so it never
				// fails the sync.
				m_logger.Error("Exception occurred trying to write registry entries for registry key : SOFTWARE/DalroNex/TELLERA/Recovery/lastSuccessfulBDBDirUpdate", ex);
			}
		}

		protected ITaskStatus GetStatus(RunType runType)
		{
			// Test runs report through TestStatus so they leave the normal task status alone.
			return (runType.Equals(RunType.MANUAL_NOCOMMIT)) ? TestStatus : Status;
		}

		#endregion

		#region Execution

		/// <summary>
		/// Execute DirectorySync task. This task executes periodically to get the information from the
		/// Active Directory and send them to TELLERA back end
		/// </summary>
		/// <param name="runType">one of three run types</param>
		/// <returns>status of the execution</returns>
		public override TaskState OnExecuteTask(RunType runType)
		{
			// The cache is filled by the retriever thread and then passed to distribution list
			// processing, which can look users up by distinguished name; it is cleared in the
			// finally block.
			Dictionary<string, DirectoryUser> userCache = new Dictionary<string, DirectoryUser>();

			m_logger.Info("ChunkSize = " + TaskParameters.ChunkSize);

			m_runType = runType;

			Brander branderDirecotoryTask = Brander.getInstance();
			m_waitingForTelleraToFinish = branderDirecotoryTask.getBrandedText("BrandingText", "Core.waitingForTelleraToFinish", m_waitingForTelleraToFinish);
			m_sendingServerInfo = branderDirecotoryTask.getBrandedText("BrandingText", "Core.sendingServerInfo", m_sendingServerInfo);
			m_cannotAcceptDirectorySync = branderDirecotoryTask.getBrandedText("BrandingText", "Core.DirectorySyncSyncTask.cannotAcceptDirectorySync", m_cannotAcceptDirectorySync);

			DistributedMailboxSyncData distributedData = MailboxSyncTask.LoadDistributedSyncLocation();
			ITaskStatus status = GetStatus(m_runType);
			// Only a distributed SyncManager that is not the primary refuses; non-distributed
			// setups or the primary go on.
			if (distributedData.DistributedSync == 1 && distributedData.isPrimary == 0)
			{
				status.Text = "A directory sync cannot be done from a distributed SyncManager.";
				m_logger.Info(status.Text);
				return TaskState.NotRun;
			}
			CloudConfigurationData cloudConfigurationData = MailboxSyncTask.LoadCloudConfigurationData();
			IsOffice365Enabled = cloudConfigurationData.IsOffice365Enabled;
			// Cloud mode is on exactly when Office 365 is on, so both flags always hold the same
			// value.
			IsCloudEnabled = IsOffice365Enabled;
			m_logger.Info("Office365Enabled is " + (IsOffice365Enabled ? "enabled." : "disabled."));

			SynchronizationComponent syncComponent = TaskExecutorContext.SynchronizationComponent;
			IProviderManager providerManager = syncComponent.ProviderManager;
			IDirectorySyncProvider provider = (IDirectorySyncProvider)providerManager.GetProvider(Desc.ProviderID);
			if (provider == null)
			{
				status.Text = "Unable to load provider '" + Desc.ProviderID + "'";
				m_logger.Error(status.Text);
				return TaskState.Failed;
			}

			if (!syncComponent.CanSyncDirectory(runType))
			{
				status.Text = m_cannotAcceptDirectorySync;
				m_logger.Error(status.Text);
				return TaskState.Failed;
			}

			int userCount = 0;
			CapturePolicyReport capturePolicyReport = null;

			try
			{
				SendScheduleChangeToTELLERA(runType);
				m_statusData = CreateStatusData(runType);
				TaskRunLog log = TaskRunLog.Load();
				SyncStatusData statusData = StatusData;
				// A diff-only send is requested unless the run log schedules a full directory run.
				bool diffOnly = !log.ShouldScheduleFullDirectory(statusData);
				m_logger.DebugFormat("Serial: {0}, Last Serial: {1}, RunType: {2}, IsDiff: {3}", m_serial, status.LastSerial, runType, diffOnly);
				BeginSyncResult bsr = syncComponent.BeginDataSend(m_serial, status.LastSerial, Desc.Name, 0, runType, diffOnly);
				if (bsr != null)
				{
					m_sendLogs = bsr.sendLogs;
					// Result code 2 from the back end forces a full run; the flag is saved to the
					// run log so a later run can act on it.
					if (bsr.resultCode == 2)
					{
						// we need to get a full directory refresh
						log.ForceFullDirectoryRun = true;
						log.Save();
						m_logger.Info("TELLERA asked to do full Directory sync.");
					}
				}
				else if (status.LastSerial == 0 || status.State == TaskState.Failed)
				{
					log.ForceFullDirectoryRun = true;
					log.Save();
					m_logger.Info("Doing full Directory sync: the last sync failed or was not run.");
				}

				status.Text = "Retrieving server information";
				TopologyData topoData = provider.GetTopology();
				if (IsCloudEnabled)
				{
					provider.AddCloudTopology(ref topoData, IsOffice365Enabled);
				}
				// Topology is sent only when it has at least one admin group and one routing
				// group.
				if ((topoData != null) && (topoData.adminGroups.Count > 0) && (topoData.routingGroups.Count > 0))
				{
					status.Text = m_sendingServerInfo;
					syncComponent.SendTopologyDataToTELLERA(Desc.Name, topoData, runType);
				}
				else
				{
					m_logger.Info("No topology information to send to TELLERA.");
				}

				// Truncate the database since all user will be in this run
				if (DirectoryDB.Instance.TestDatabase()) DirectoryDB.Instance.Truncate();

				// Determine which attributes we need to download from the Directory
				string[] directoryUserAttributes = syncComponent.GetUserAttributes();
				syncComponent.SendUserAttributes(provider.GetUserAttributes());

				// Setup user download thread
				ReaderWriterQueue userQueue = new ReaderWriterQueue(1);			// Pipe between reading and sending results
				ThreadPool.QueueUserWorkItem(
					new WaitCallback(UserRetriever),
					new UserRetrieverParms(userQueue, provider, directoryUserAttributes, userCache, cloudConfigurationData.Office365UserCustomLDAPQuery)
					);

				// send user information

				string syncDataLocation = Path.Combine(TaskParameters.FileLocation, "DirectoryData");
				CapturePolicySearchParameters searchConfig = CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData();
				if(searchConfig != null)
				{
					if(searchConfig.OnPremisesJournalingEnabled)
					{
						m_logger.Info("OnPremisesJournalingEnabled is enabled. Going to read CapturePolicy data.");
						capturePolicyReport = new CapturePolicyReport();
						capturePolicyReport.ReadCapturePolicyData();
					}
					else
					{
						m_logger.Info("OnPremisesJournalingEnabled is not enabled. CapturePolicy data will not be processed.");
					}
				}
				else
				{
					m_logger.Error("Unable to load CapturePolicySearchParameters from the registry. CapturePolicy data will not be processed.");
				}

				// The last argument is true only when files are not always used: AlwaysUseFiles
				// keeps the spooled files after the upload.
				using (SyncFileManager mgr = new SyncFileManager(syncDataLocation, "Directory-{0}.xml", TaskParameters.RetryCount, TaskParameters.SendTimeout, !(TaskParameters.AlwaysUseFiles)))
				{
					object obj;
					// Null from Dequeue ends the loop; the retriever's finally calls
					// CancelWait, which is what unblocks this read once all chunks are queued.
					while ((obj = userQueue.Dequeue()) != null)
					{
						if (StopSignalled)
							break;

						// The retriever thread queues its exception rather than throwing, so
						// it is rethrown here on the task thread.
						if (obj is Exception)
						{
							throw new Exception("Exception caught in the send queue.", (Exception)obj);
						}

						IList chunk = obj as IList;
						if (chunk == null)
						{
							m_logger.Error("Unexpected object queued: " + obj);
							throw new ApplicationException("Unexpected failure retrieving users");
						}

						syncComponent.SendUserAccountChunkToTELLERA(Desc.Name, m_serial, runType, chunk, m_statusData, mgr, capturePolicyReport);
						userCount += chunk.Count;
					}

					// Cancellation clears the last successful sync time so the run is not
					// recorded as successful.
					if (StopSignalled)
					{
						status.Text = "Directory sync cancelled.";
                        setLastSuccessfulDirSync("");
						return TaskState.Cancelled;
					}

					m_logger.Info(string.Format("Pulled {0} user accounts from directory.", userCount));

					// Check for good status
					string reply;
					if (userCount > 0)
					{
						reply = syncComponent.FinishUserAccountChunks(Desc.Name, m_serial, runType, m_statusData, mgr, TaskParameters.RetryCount, TaskParameters.SendTimeout);
						if (reply.Length < 1)
							reply = "Finished sending user accounts.";

						status.Text = reply;
					}
					else
					{
                        setLastSuccessfulDirSync("");
						status.Text = "No mailboxes were found.";
						return TaskState.CompletedWithErrors;
					}
				}

				// Things seemed to go well. Assume a good return state
				TaskState retState = TaskState.Completed;

				// Get the distribution lists
				bool enabled = (TaskParameters.DListEnabled == 1);
				if (enabled)
				{
					// Distribution lists use their own file manager with the DList-{0}.xml name
					// pattern, kept apart from the user files.
					using (SyncFileManager syncFile = new SyncFileManager(syncDataLocation, "DList-{0}.xml", TaskParameters.RetryCount, TaskParameters.SendTimeout, !(TaskParameters.AlwaysUseFiles)))
					{
						ProcessDistributionLists processDistributionLists = new ProcessDistributionLists(this, Desc, TaskParameters, status, m_serial, runType, syncFile, userCache, IsOffice365Enabled, capturePolicyReport);
						retState = processDistributionLists.Process(provider, syncComponent, topoData);
					}
				}
				else
				{
					// Call this to clean up distribution lists
					string dlistMsg = syncComponent.FinishDistributionListData(m_serial, runType, Desc.Name, null, TaskParameters.RetryCount, TaskParameters.SendTimeout);
					m_logger.Info(String.Format("Cleaning up distribution lists.  Received message \"{0}\" from back end.", dlistMsg));
				}

				syncComponent.FinishDataSend(m_serial, Desc.Name, 0, runType, status.Text);

				// Poll until we get the result
				int interval = MANUAL_POLL_TIME;
				// Scheduled runs poll at SCHEDULED_POLL_TIME, all other run types at
				// MANUAL_POLL_TIME.
				if (runType == RunType.SCHEDULED)
					interval = SCHEDULED_POLL_TIME;
				retState = PollBackend(interval, status);
				// The start-time setting is written after polling finishes, so it records when
				// polling ended, not when the run began.
				TaskParameters.LastRunStartTime = DateTime.UtcNow;
				if (!runType.Equals(RunType.MANUAL_NOCOMMIT))
				{
					// The round-trip "o" format keeps full precision and offset; test runs never
					// update this value.
					setLastSuccessfulDirSync(DateTime.Now.ToString("o"));
				}
				return retState;
			}
			catch (Exception e)
			{
				// Any failure clears the last successful time and reports CompletedWithErrors, not
				// Failed.
				setLastSuccessfulDirSync("");
				m_logger.Error("Exception while doing directory sync", e);
				status.Text = "Exception occurred while doing directory sync";
				return TaskState.CompletedWithErrors;
			}
			finally
			{
				if (m_logger.IsDebugEnabled)
					m_logger.Debug("User cache contained " + userCache.Count + " entries");
				userCache.Clear();
				// The provider is disposed on every path, including early returns inside the try
				// block.
				provider.Dispose();
				if (null != capturePolicyReport)
				{
					capturePolicyReport.ClearCapturePolicyData();
				}
			}
		}

		/// <summary>
		/// Tells if result incomplete
		/// </summary>
		/// <param name="syncResult">result</param>
		/// <returns>true if the result is incomplete and result polling should continue</returns>
		private static bool ContinuePolling(SyncResult syncResult)
		{
			// A null result or status 0 or 1 means still in progress; any other status ends the
			// poll.
			if (null != syncResult)
				return syncResult.status == 0
					|| syncResult.status == 1;
			else
				return true;
		}

		/// <summary>
		/// Allow the server time to finish synchronizing. Poll for results to see if anything goes wrong.
		/// The directory sync never terminates until the result is determed. No need for anything
		/// other that validation vor infinite loop
		/// </summary>
		private TaskState PollBackend(int waitInterval, ITaskStatus status)
		{
			bool dlistEnabled = (TaskParameters.DListEnabled == 1);
			SynchronizationComponent comp = TaskExecutorContext.SynchronizationComponent;
			SyncResult data;
			SyncResult dlist = null;
			do
			{
				// Sleeping before the first query gives the back end time to start; the thread
				// service lets this wait be replaced.
				m_threadService.Sleep(waitInterval);
				data = comp.GetSyncStatus(m_serial, 0);

				// last distribution list check
				if (dlistEnabled)
				{
					// Category 5 is polled for distribution lists, 0 for users, both under the
					// same serial.
					dlist = comp.GetSyncStatus(m_serial, 5);
				}
			} while (!StopSignalled && (ContinuePolling(data) || (dlistEnabled && ContinuePolling(dlist))));

			// if stop was signalled by the user
			if (StopSignalled)
			{
				status.Text = "Directory sync cancelled after information sent to the data center.";
				m_logger.Info(status.Text);
                setLastSuccessfulDirSync("");
				return TaskState.Cancelled;
			}

			status.Text = data.errMsg;

			if (dlistEnabled)
			{
				m_logger.Info("Distribution List returned: " + dlist.errMsg);
				// Users done (2) with lists failed (3) gives CompletedWithErrors; other
				// combinations fall through to the user status alone.
				if ((data.status == 2) && (dlist.status == 3))
				{
					status.Text = status.Text + "\n" + dlist.errMsg;
					m_logger.Info("Directory Sync status message from TELLERA Backend:" + status.Text);
					return TaskState.CompletedWithErrors;
				}
				else if ((data.status == 2) && (dlist.status == 2))
				{
					status.Text = status.Text + "\n" + dlist.errMsg;
					m_logger.Info("Directory Sync status message from TELLERA Backend:" + status.Text);
					return TaskState.Completed;
				}
			}
			else
			{
				m_logger.Info("Directory Sync status message from TELLERA Backend:" + status.Text);
			}

			// Only a user status of 3 maps to Failed; any other final status counts as Completed.
			return (data.status == 3) ? TaskState.Failed : TaskState.Completed;
		}

		/// <summary>
		/// Result polling method that also allows this code to be run individualy
		/// </summary>
		/// <returns>status of sync</returns>
		protected TaskState ResultPolling()
		{
			return PollBackend(MANUAL_POLL_TIME, GetStatus(RunType.MANUAL));
		}

		#endregion

		#region User Retrieval

		// Method to run as separate thread to pull users from active directory
		private void UserRetriever(object parms)
		{
			ReaderWriterQueue queue = ((UserRetrieverParms)parms).Queue;
			IDirectorySyncProvider provider = ((UserRetrieverParms)parms).Provider;
			string[] attributes = ((UserRetrieverParms)parms).Attributes;
			Dictionary<string, DirectoryUser> userCache = ((UserRetrieverParms)parms).UserCache;
			string customOffice365LDAPQuery = ((UserRetrieverParms)parms).CustomOffice365LDAPQuery;
			try
			{
				// On-premises users go first; the cloud retrieval restarts the same queue
				// afterwards.
				RetrieveOnPremiseUsers(queue, provider, attributes, userCache);
				if (IsCloudEnabled && IsOffice365Enabled)
				{
					RetrieveOffice365CloudUsers(queue, provider, attributes, userCache, customOffice365LDAPQuery);
				}
			}
			finally
			{
				// Runs even after an error so the sending loop is never left waiting for another
				// chunk.
				queue.CancelWait();
			}
		}

		private void RetrieveOnPremiseUsers(ReaderWriterQueue queue, IDirectorySyncProvider provider, string[] attributes, Dictionary<string, DirectoryUser> userCache)
		{
			queue.Restart();

			try
			{
				int count = 0;																	// Number of users retrieved from the directory
				IList list = new ArrayList(TaskParameters.ChunkSize);							// List that will be passed in the queue

				using (IUserEnumerable users = provider.GetUserAccountEnumerable(attributes))
				{
					foreach (UserAccount user in users)
					{
						if (StopSignalled)														// Check for a stop signal
							break;
						// exclude the user from directory service if it does not have exchange email address
						if (user.EmailAddresses == null || user.EmailAddresses.Count == 0)
						{
							m_logger.Error("Skipping user " + user.DisplayName + " with DN " + user.DistinguishedName);
							continue;
						}

						// add the user to the user table
						AddUserToDirectoryDatabase(user, userCache);

						// Users outside the local organization are still added to the database and
						// cache, but not sent.
						if (user.InLocalOrganization)
						{
							list.Add(user);														// Add this user to the current 
							// The equality test assumes ChunkSize is at least 1; at 0 or below a
							// chunk is never full, so all users go in the final chunk.
							if (list.Count == TaskParameters.ChunkSize)							// Send list if necessary
							{
								queue.Enqueue(list);
								// A new list is made because the one just queued is now owned by
								// the reader.
								list = new ArrayList(TaskParameters.ChunkSize);
							}
						}
						else
						{
							m_logger.Info("Skipping user that is not in the local organization: " + user.DisplayName);
							continue;
						}

						count++;

						// report the number of users being processed so far...
						Status.Text = string.Format("Retrieved {0} users from the directory", count);
					}
				}

				if (list.Count > 0)																// Send the last little bit of stuff if needed
					queue.Enqueue(list);

				// send the waiting for process to finish at the end of downloading.
				Status.Text = m_waitingForTelleraToFinish;
			}
			catch (Exception e)
			{
				// Queued so the task thread rethrows it; chunks already queued are still sent
				// first.
				queue.Enqueue(e);
			}
		}

		private void RetrieveOffice365CloudUsers(ReaderWriterQueue queue, IDirectorySyncProvider provider, string[] attributes, Dictionary<string, DirectoryUser> userCache, string customOffice365LDAPQuery)
		{
			queue.Restart();

			try
			{
				int count = 0;																	// Number of users retrieved from the directory
				IList list = new ArrayList(TaskParameters.ChunkSize);							// List that will be passed in the queue

				using (IUserEnumerable users = provider.GetOffice365CloudUserAccountEnumerable(attributes, customOffice365LDAPQuery))
				{
					foreach (UserAccount user in users)
					{
						if (StopSignalled)														// Check for a stop signal
							break;
						// exclude the user from directory service if it does not have exchange email address
						if (user.EmailAddresses == null || user.EmailAddresses.Count == 0)
						{
							m_logger.Error("Skipping Office365 cloud user " + user.DisplayName + " with DN " + user.DistinguishedName);
							continue;
						}

						// add the user to the user table
						AddUserToDirectoryDatabase(user, userCache);

						list.Add(user);														// Add this user to the current 
						if (list.Count == TaskParameters.ChunkSize)							// Send list if necessary
						{
							queue.Enqueue(list);
							list = new ArrayList(TaskParameters.ChunkSize);
						}

						count++;

						// report the number of users being processed so far...
						Status.Text = string.Format("Retrieved {0} Office365 cloud users from the directory", count);
					}
				}

				if (list.Count > 0)																// Send the last little bit of stuff if needed
					queue.Enqueue(list);

				// send the waiting for process to finish at the end of downloading.
				Status.Text = m_waitingForTelleraToFinish;
			}
			catch (Exception e)
			{
				queue.Enqueue(e);
			}
		}

		public bool AddUserToDirectoryDatabase(UserAccount user, Dictionary<string, DirectoryUser> userCache)
		{
			if (DirectoryDB.Instance != null)
			{
				if (user == null)
				{
					m_logger.Error("User sent to save is null.");
					return false;
				}

				try
				{
					// Only the first address is stored; an empty list here would throw, which the
					// catch below logs.
					if (user.EmailAddresses != null && user.EmailAddresses[0] != null)
					{
						DirectoryUser dirUser = new DirectoryUser(user.DistinguishedName, user.SystemID, user.EmailAddresses[0],
							user.DisplayName, user.HomeServerDisplayName, user.HomeServerDistinguishedName, user.HomeStoreDistinguishedName,
							user.MailboxID, user.MailboxLocation, user.DomainName, user.UserName, user.InLocalOrganization,
							DListDataType.USER, user.OnPreExchange2013Server);

						if (!DirectoryDB.Instance.SaveData(dirUser))
						{
							m_logger.Error(String.Format("Error saving user {0}", user.DistinguishedName));
							return false;
						}

						// Dictionary.Add throws on a duplicate distinguished name; the catch logs
						// it and the method still returns true.
						userCache.Add(dirUser.DistinguishedName, dirUser);

						// A mailbox ID differing from the DN is saved as a second database row
						// under that ID, but is not cached.
						if (user.MailboxID != null && !user.MailboxID.Equals(user.DistinguishedName))
						{
							// ok, we need to add it to DB as an extra ID...
							dirUser = new DirectoryUser(user.MailboxID, user.SystemID, user.EmailAddresses[0],
								user.DisplayName, user.HomeServerDisplayName, user.HomeServerDistinguishedName, user.HomeStoreDistinguishedName,
								user.MailboxID, user.MailboxLocation, user.DomainName, user.UserName, user.InLocalOrganization,
								DListDataType.USER, user.OnPreExchange2013Server);
							if (!DirectoryDB.Instance.SaveData(dirUser))
							{
								m_logger.Error(String.Format("Error saving user {0}", user.DistinguishedName));
								return false;
							}
						}
					}
					else
					{
						m_logger.Debug(String.Format("No email address for user {0}", user.DistinguishedName));
					}
				}
				catch (Exception ex)
				{
					m_logger.Error("DirectorySyncTask.AddUserToDirectory failed", ex);
				}
			}

			// True is also returned when there is no database or an exception was caught.
			return true;
		}

		#endregion
	}
}

/*
 * Hands out one user account at a time from the mailbox servers, keeping the number of outstanding
 * units per server below a cap. The constructor builds a table from each server to an enumerator
 * over its users, plus a parallel table of outstanding counts. It fills them from the whole
 * topology, or, when sync is distributed, only from servers named in the include file, and on the
 * primary machine also from every server named in neither file. GetNextWorkUnit raises a server's
 * count and ReturnWorkUnit lowers it again, so every unit taken must be returned for that server
 * to keep receiving work. Both calls lock on the instance.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.SyncManager.Core;
using log4net;

namespace TELLERA.SyncManager.Mailbox
{
	public class MailboxWorkManager
	{
		/// <summary>
		/// Both files are read from DistributedDirectory, with one server network address per line.
		/// </summary>
		public static readonly string INCLUDE_FILE_NAME = "IncludeServers.txt";
		public static readonly string EXCLUDE_FILE_NAME = "ExcludeServers.txt";

		private readonly ILog m_logger;


		/// <summary>
		/// Server to user enumerator; a server leaves this table once its enumerator is exhausted.
		/// </summary>
		Hashtable m_serverToEnumerable;
		/// <summary>
		/// Outstanding units per server; entries are never removed, so ReturnWorkUnit still finds a
		/// server after its users run out.
		/// </summary>
		Hashtable m_serverThreadCount;
        StringCollection m_includeCollection;
        StringCollection m_excludeCollection;
        /// <summary>
        /// These three collections stay null when sync is not distributed.
        /// </summary>
        StringCollection m_orphanedCollection;

		int m_serverWorkerThreads = 3;

		IDirectorySyncProvider m_idsp;
		DistributedMailboxSyncData m_syncData;

		public MailboxWorkManager(IDirectorySyncProvider idsp, 
			DistributedMailboxSyncData syncData,
			int serverWorkerThreads)
		{
			m_logger = LogManager.GetLogger(typeof(MailboxWorkManager));
			m_idsp = idsp;
			m_syncData = syncData;

			m_serverWorkerThreads = serverWorkerThreads;

			// A cap of zero or less would stop GetLowestServer from ever choosing a server, since
			// no count is below it, so it falls back to 3.
			if (m_serverWorkerThreads <= 0)
			{
				m_logger.Error("Number of server worker threads is set to " + m_serverWorkerThreads
					+ " setting it to 3");
				m_serverWorkerThreads = 3;
			}

			m_serverToEnumerable = new Hashtable();
			m_serverThreadCount = new Hashtable();

			if (m_syncData.DistributedSync == 0)
			{
				m_logger.Debug("Sync is not distributed.");
				PopulateServerTables();
			}
			else
			{
				m_logger.Debug("Sync is distributed.");
				PopulateServerTablesFromFiles();
			}
		}



		private void PopulateServerTables()
		{
			TopologyData topologyData = m_idsp.GetTopology();

			foreach (Server server in topologyData.Servers)
			{
				AddServerToEnumerable(server);	
			}
			
		}

		private void PopulateServerTablesFromFiles()
		{
			m_includeCollection = new StringCollection();
            m_excludeCollection = new StringCollection();
            m_orphanedCollection = new StringCollection();

			PopulateCollectionFromFile(m_syncData.DistributedDirectory + "\\" + INCLUDE_FILE_NAME, m_includeCollection);
			// Only the primary reads the exclude file; on other machines the exclude collection
			// stays empty and orphans are never picked up.
			if (m_syncData.isPrimary == 1)
			{
			  PopulateCollectionFromFile(m_syncData.DistributedDirectory + "\\" + EXCLUDE_FILE_NAME, m_excludeCollection);
			}

			TopologyData topologyData = m_idsp.GetTopology();

			foreach (Server server in topologyData.Servers)
			{
				if (server.networkAddress != null)
				{
					// File entries were lowercased when read, so the address is lowercased to
					// match; it is not trimmed as they are.
					string networkAddress = server.networkAddress.ToLower();
					// A server listed in both files is treated as included, because this check
					// comes first.
					if (m_includeCollection.Contains(networkAddress))
					{
						m_logger.Info(String.Format("Found for distributed processing included server : {0}", networkAddress));
						AddServerToEnumerable(server);
					}
					else if (m_excludeCollection.Contains(networkAddress))
					{
						m_logger.Info(String.Format("Found for distributed processing excluded server : {0}", networkAddress));
					}

                    // Any server not yet assigned to a collection is ORPHANED, and whoever collects the distributed files first
                    // gets to process the ORPHANED files.
					if (m_syncData.isPrimary == 1 && !m_excludeCollection.Contains(networkAddress) && !m_includeCollection.Contains(networkAddress))
					{
						m_logger.Info(String.Format("Found for distributed processing ORPHANED server : {0}", networkAddress));
						AddServerToEnumerable(server);
                        // Only servers with an address are recorded as orphaned; those without one
                        // are given work but not listed.
                        m_orphanedCollection.Add(networkAddress);
					}
				}
                else if (m_syncData.isPrimary == 1)
				{
                    // A server with no network address will always be considered ORPHANED.
                    m_logger.Info(String.Format("Found for distributed processing ORPHANED server with no network address: {0}", server.displayName));
                    AddServerToEnumerable(server);
                }
            }
			
		}

        /// <summary>
        /// Gets the servers assigned to this machine.
        /// </summary>
        /// <returns>Array of included servers</returns>
		public string[] GetIncludedServers()
		{
			// Null when sync is not distributed, so an empty array is returned instead.
			if (m_includeCollection != null)
			{
				string[] servers = new string[m_includeCollection.Count];
				m_includeCollection.CopyTo(servers, 0);
				return servers;
			}
			return new string[]{};
		}

        /// <summary>
        /// Gets the servers other machines are assigned to.
        /// </summary>
        /// <returns>Array of excluded servers</returns>
		public string[] GetExcludedServers()
		{
			if (m_excludeCollection != null)
			{
				string[] servers = new string[m_excludeCollection.Count];
				m_excludeCollection.CopyTo(servers, 0);
				return servers;
			}
			return new string[] { };
		}

        /// <summary>
        /// Get the servers that had no explicit assignment, in other words the leftover servers.
        /// </summary>
        /// <returns>Array of orphaned (leftover) servers</returns>
        public string[] GetOrphanedServers()
        {
            if (m_orphanedCollection != null)
            {
                string[] servers = new string[m_orphanedCollection.Count];
                m_orphanedCollection.CopyTo(servers, 0);
                return servers;
            }
            return new string[] { };
        }

		private void AddServerToEnumerable(Server server)
		{
			IUserEnumerable users = m_idsp.GetUserAccountsByServer(server, new string[] {});
			// A server whose provider returns null users gets no entry in either table and so
			// never gets work.
			if (users != null)
			{
				IEnumerator umEnumerator = users.GetEnumerator();
				// Hashtable.Add throws if this server is already a key, so the same server
				// reaching here twice raises an exception.
				m_serverToEnumerable.Add(server, umEnumerator);
				m_serverThreadCount.Add(server, 0);
			}
		}

		private void PopulateCollectionFromFile(string fileName, StringCollection serverCollection)
		{
			StreamReader sr = null;
			try
			{
				// A missing file silently leaves the collection empty, while a read error is
				// logged and not thrown, which can leave it partly filled.
				if (File.Exists(fileName))
				{
					sr = new StreamReader(fileName);
					string server = null;
					while ((server = sr.ReadLine()) != null)
					{
						// Each line is lowercased and trimmed; a blank line becomes an empty
						// entry.
						serverCollection.Add(server.ToLower().Trim());
					}
				}
			}
			catch (Exception ex)
			{
				m_logger.Error("Error in opening server text file " + fileName, ex);
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
			}
		}

		public WorkUnit GetNextWorkUnit()
		{
			WorkUnit returnWorkUnit;

			lock (this)
			{
				// Takes the least-loaded server under the cap; if its users are used up, it drops
				// the server and tries again.
				while (true)
				{
					Server lowestServer = GetLowestServer();

					if (lowestServer == null)
					{
						// Null comes back both when every server is finished and when each
						// remaining server is at its cap, so null does not always mean all work is
						// done.
						returnWorkUnit = null;
						break;
					}
					IEnumerator userEnumerator = (IEnumerator) m_serverToEnumerable[lowestServer];
					if (userEnumerator.MoveNext())
					{
						UserAccount userAccount = (UserAccount) userEnumerator.Current;
						int threadCount = (int) m_serverThreadCount[lowestServer];
						threadCount++;
						m_serverThreadCount[lowestServer] = threadCount;
						returnWorkUnit = new WorkUnit(lowestServer, userAccount);
						break;
					}
					else
					{
						// Only the enumerator entry is removed; the count entry stays so that
						// outstanding units can still be returned.
						m_serverToEnumerable.Remove(lowestServer);
						m_logger.Info(String.Format("Finished with server {0}" , lowestServer.displayName));
					}
				}
			}
			return returnWorkUnit;

		}

		private Server GetLowestServer()
		{
			IDictionaryEnumerator dictEnumerator = m_serverToEnumerable.GetEnumerator();
			Server lowestServer = null;
			// Strict comparisons keep the first lowest server found in Hashtable order. Example
			// with cap 3 and counts A=1, B=0, C=3: C is skipped as full and B is returned.
			int currentLowest = Int32.MaxValue;
			while (dictEnumerator.MoveNext())
			{
				int serverThreadCount = (int) m_serverThreadCount[dictEnumerator.Key];
				if (serverThreadCount < m_serverWorkerThreads && serverThreadCount < currentLowest)
				{
					currentLowest = serverThreadCount;
					lowestServer = (Server) dictEnumerator.Key;
				}
			}
			return lowestServer;
		}
		
		public void ReturnWorkUnit(WorkUnit workUnit)
		{
			lock (this)
			{
				// Each unit should be returned once; returning it again lowers the count further
				// and lets the server exceed the cap later.
				int currentCount = (int) m_serverThreadCount[workUnit.WorkServer];
				currentCount--;
				m_serverThreadCount[workUnit.WorkServer] = currentCount;
			}
		}

	}
}

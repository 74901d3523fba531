/*
 * Implements the directory sync provider for Notes on top of NotesDirectory. Each query opens its
 * own NotesDirectory from the server, password and file name in m_config, builds its result and
 * disposes the directory. Users and groups come back as lazy enumerators over a directory view.
 * Topology is built from every document in the ($Servers) view. Most other provider operations
 * return null, an empty array or nothing.
 */
using System;
using log4net;
using Domino;
using TELLERA.Components.Synchronization;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy.DirectoryService;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
    public class NotesDirectorySyncProvider : NotesSyncProvider, IDirectorySyncProvider
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(NotesDirectorySyncProvider));

        #region Dispose members
        
        private bool m_isDisposed = false;

        public void Dispose() 
        {
            Dispose( true );
            GC.SuppressFinalize (this);
        }

        /// <summary>
        /// No resources are held here, so disposal only sets the flag, and repeated calls or the
        /// finalizer do nothing more.
        /// </summary>
        protected virtual void Dispose( bool isDisposing )
        {
            if ( m_isDisposed )
                return;

            m_isDisposed = true;
        }

        ~NotesDirectorySyncProvider()         
        {
            Dispose(false);
        }

        #endregion	// Dispose members
                
		public IUserEnumerable GetUserAccountEnumerable(string[] attributes )
		{
			return GetUserAccountsByServer(null, attributes);
		}

		/// <summary>
		/// The topologyData argument is not read. When Init returns an error text, groups stays
		/// null, and exceptions are logged rather than thrown, so callers must expect null.
		/// Disposing the directory only clears its own fields, and the enumerator keeps its own
		/// database and view references.
		/// </summary>
		public IDListEnumerable GetDistributionLists( TopologyData topologyData )
		{
			NotesGroupsAsynch groups = null;
			NotesDirectory directory = new NotesDirectory();
			try
			{
				string ret = directory.Init(this.m_config.DominoServer, this.m_config.Password, this.m_config.FileName);
				if (ret == null)
				{

					NotesView myView = directory.Db.GetView("Groups");
					groups = new NotesGroupsAsynch(directory.Db, myView);
					directory.Dispose();
				}
			}
			catch (Exception ex)
			{
				log.Error("Error in NotesDirectorySyncProvider.GetDistributionLists()", ex);
			}
			return groups;
        }

        /// <summary>
        /// Returns null because no custom accounts are read from Notes.
        /// </summary>
        public ICustomAccountEnumerable GetCustomAccounts(bool office365Enabled)
        {
            return null;
        }

        /// <summary>
        /// Notes has no Office 365 users, stores looked up by name or cloud topology.
        /// </summary>
        public IUserEnumerable GetOffice365CloudUserAccountEnumerable(string[] attributes, string customLDAPQuery)
        {
            return null;
        }

        public Store GetStore(string mailboxDBName)
        {
            return null;
        }

        public void AddCloudTopology(ref TopologyData td, bool IsOffice365Enabled)
        {
        }

        /// <summary>
        /// Both lookups always return null from this provider.
        /// </summary>
        public string GetEmailAddress(string lookupString)
        {
            return null;
        }

        public UserAccount GetUserAccountBySMTPEmailAddress(string smtpEmailAddress)
        {
            return null;
        }

        /// <summary>
        /// The attributes argument is not read. A null server enumerates the whole ($People) view.
        /// Otherwise the view is full-text filtered on the server's distinguished name against
        /// MailServer, and the hit count is logged. An Init failure and a caught exception both
        /// yield null, and the exception is logged with the server's names. The finally block
        /// disposes the directory, which leaves the returned enumerator's view reference intact.
        /// </summary>
        public IUserEnumerable GetUserAccountsByServer(Server server, string[] attributes)
		{
			NotesUsersAsynch users=null;
			NotesDirectory directory = new NotesDirectory();
			try
			{
				string ret = directory.Init(this.m_config.DominoServer, this.m_config.Password, this.m_config.FileName);
				if (ret == null)
				{
					NotesView people = directory.Db.GetView("($People)");
					if (server != null)
					{
						string searchString = NotesUtil.GetSearchString(server.distinguishedName, "MailServer");
						int count = people.FTSearch(searchString, 0);
						log.Info(String.Format("{0} users found on server {1} using searchString {2}", count, server.displayName, searchString)); 
					}
					users = new NotesUsersAsynch(people);
				}
			}
			catch (Exception ex)
			{
				if (server == null)
					log.Error("Error in NotesDirectorySyncProvider.GetUserAccountsByServer( null )", ex);
				else
					log.Error(String.Format("Error in NotesDirectorySyncProvider.GetUserAccountsByServer( {0} with DN {1} )", server.displayName, server.distinguishedName), ex);
			}
			finally 
			{ 
				if (directory != null)
					directory.Dispose(); 
			}

			return users;
		}

		/// <summary>
		/// There is no catch here, so exceptions, FindAll's included, propagate after the directory
		/// is disposed. Returns null when Init fails.
		/// </summary>
		public TopologyData GetTopology()
		{
			TopologyData topologyData = null;
			NotesDirectory directory = new NotesDirectory();
			try 
			{
				string ret = directory.Init(this.m_config.DominoServer, this.m_config.Password, this.m_config.FileName);
				if (ret == null)
				{
					// All Servers
					NotesResults results = directory.FindAll("($Servers)");
					// The configured DominoServer becomes the sourceName of the topology.
					topologyData = GetTopologyData(m_config.DominoServer,results);
				}
			}
			finally 
			{ 
				if (directory != null)
					directory.Dispose(); 
			}
			return topologyData;
		}

        /// <summary>
        /// Returns null only when results is null. From GetTopology that never happens, because
        /// FindAll either returns a collection or throws. Both group lists of the new TopologyData
        /// are filled by the same NotesServers instance.
        /// </summary>
        public TopologyData GetTopologyData(string sourceName, NotesResults results)
        {
            TopologyData topologyData = null;
            if (results != null)
            {
                NotesServers servers = new NotesServers(results);

                topologyData = new TopologyData();
                topologyData.sourceName = sourceName;
                servers.GetGroups(topologyData.adminGroups);
                servers.GetGroups(topologyData.routingGroups);
            }

            return topologyData;
        }

        /// <summary>
        /// Returns null because no organization name is provided.
        /// </summary>
        public string GetOrgName()
        {
            return null;
        }

		/// <summary>
		/// Returns an empty array rather than null, so callers can loop over it without a check.
		/// </summary>
		public AttributeData[] GetUserAttributes()
		{
			return new AttributeData[0];
		}
    }
}

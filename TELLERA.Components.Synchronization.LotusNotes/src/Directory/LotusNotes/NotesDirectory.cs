/*
 * Opens a Domino session and one directory database, then reads that database in three ways.
 * FindAll copies every document of a named view into NotesResults. The user and distribution-list
 * methods instead pass a view to enumerators that read documents only as they are walked. Init
 * must succeed before any reader is called, since all of them use the database it sets, and
 * callers such as the sync provider reach that database through the public property. Disposal only
 * drops the two references.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using log4net;
using Domino;
namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
    public class NotesDirectory : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NotesDirectory));
        /// <summary>
        /// Both fields are set by Init and shared by every reader; they stay null until Init runs
        /// and become null again after Dispose.
        /// </summary>
        private NotesSessionClass m_session;
        private NotesDatabase m_db;
        private bool m_isDisposed = false;

        public NotesSessionClass Session
        {
            get { return m_session; }
            set { m_session = value; }
        }
        public NotesDatabase Db
        {
            get { return m_db; }
            set { m_db = value; }
        }

        #region Dispose members
        
        public void Dispose() 
        {
            Dispose( true );
            GC.SuppressFinalize (this);
        }

        /// <summary>
        /// With isDisposing true, the session and database references are dropped; nothing is
        /// closed. From the finalizer only the flag is set, and a second call returns at once.
        /// </summary>
        protected virtual void Dispose( bool isDisposing )
        {
            if ( m_isDisposed )
            {
                return;
            }

            if ( isDisposing )
            {
                this.m_session = null;
                this.m_db = null;
            }

            m_isDisposed = true;
        }

        ~NotesDirectory()         
        {
            Dispose(false);
        }

        #endregion	// Dispose members
                
        /// <summary>
        /// Returns null on success and an error text otherwise: the formatted message when no
        /// database comes back, or the message of a COMException thrown during session setup or the
        /// lookup. Exceptions of other types propagate.
        /// </summary>
        public string Init(string dominoServer, string password, string fileName)
        {
            string returnString = null;

            try
            {
                m_session = new NotesSessionClass();
                m_session.Initialize(password);

                m_db = m_session.GetDatabase(dominoServer, fileName, false);
                // A null database, not an exception, marks the server as unreachable here, and
                // m_db then stays null.
                if (m_db == null)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat("Error: cannot communicate with Domino Server \"{0}\"", dominoServer);
                    log.Error(builder.ToString());
                    returnString = builder.ToString();
                }
            }
            catch (COMException ce)
            {
                returnString = ce.Message;
            }

            return returnString;
        }

        /// <summary>
        /// Collects every document of the view into results. Any error ends the walk, is logged
        /// and is then rethrown to the caller.
        /// </summary>
        public NotesResults FindAll(string viewName)
        {
            NotesResults results = new NotesResults();

            try
            {
                NotesView myView = m_db.GetView(viewName);
                NotesDocument myDoc = myView.GetFirstDocument();

                while (myDoc != null)
                {
                    NotesResult result = NotesUtil.GetNotesResult(myDoc);

                    results.Add(result);

                    // GetNextDocument takes the previous document, so the loop holds one document
                    // at a time and ends when the view yields null.
                    myDoc = myView.GetNextDocument(myDoc);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in NotesDirectory.FindAll()", ex);
                throw;
            }

            return results;
        }

		public IUserEnumerable GetUserAccountEnumerable()
		{
			// A null server skips the full-text filter, so the enumerator covers every document of
			// the people view.
			return GetUserAccountsByServer(null);
		}

		public IUserEnumerable GetUserAccountsByServer(string serverDistinguishedName)
		{
			NotesUsersAsynch users = null;
			try
			{
				NotesView people = m_db.GetView("($People)");
				// Null and empty names both mean no filter. When a name is given, FTSearch narrows
				// the view to matching documents before the enumerator is built over it. Errors
				// are logged and null is returned instead of an exception.
				if (serverDistinguishedName != null && serverDistinguishedName.Length > 0)
				{
					string searchString = NotesUtil.GetSearchString(serverDistinguishedName, "MailServer");
					people.FTSearch(searchString, 0);
				}
				users = new NotesUsersAsynch(people);
			}
			catch (Exception ex)
			{
				log.Error("Error in NotesDirectory.GetUserAccountsByServer()", ex);
			}
			return users;
		}

		public IDListEnumerable GetDistributionLists()
		{
			NotesGroupsAsynch groups = null;
			try
			{
				NotesView myView = m_db.GetView("Groups");
				// The database is passed along because group members are looked up in it while
				// enumerating. Errors are logged and produce null.
				groups = new NotesGroupsAsynch(m_db, myView);
			}
			catch (Exception ex)
			{
				log.Error("Error in NotesDirectory.GetDistributionLists()", ex);
			}
			return groups;
		}
    }
}

/*
 * Gives synchronization access to one Lotus Notes user's mailbox. Contacts are read and counted
 * through the Domino COM session, and messages are imported through NotesMailImporter into a
 * lazily loaded wrapper database. Contacts come from the iNotes_Contacts view: GetResults and
 * GetModifiedResults walk it document by document, and GetContact maps each result to a
 * ContactAccount. Calendar, distribution-list, folder and message-reading members return -1, empty
 * lists or throw NotSupportedException. Dispose unloads the database and Notes only if
 * GetNotesDatabase loaded them. The parameterless constructor leaves session and user null, so the
 * contact and import members need the three-argument constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.LotusNotes;
using log4net;

using LotusNotesWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.LotusNotes
{
	public class NotesMailboxSyncSession : IMailboxSyncSession
    {
        /// <summary>
        /// The logger is keyed by the interface type, so entries appear under the
        /// IMailboxSyncSession name rather than this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(IMailboxSyncSession));

        private TELLERA.Components.Synchronization.Directory.UserAccount m_user;
        /// <summary>
        /// Used only by the contact members, which open the mail file through it on every call.
        /// </summary>
        private Domino.NotesSessionClass m_session;
        /// <summary>
        /// Stays null until the first GetNotesDatabase call. Dispose uses its non-null state to
        /// decide whether Notes itself must be unloaded.
        /// </summary>
        private NotesDatabase m_notesDB;
        /// <summary>
        /// Used only when the wrapper database is loaded for import.
        /// </summary>
        private readonly string m_password;
        

        #region constructor

		public NotesMailboxSyncSession()
		{ }

        public NotesMailboxSyncSession(Domino.NotesSessionClass session, TELLERA.Components.Synchronization.Directory.UserAccount user, string password)
        {
            m_session = session;
            m_user = user;
            m_password = password;
        }

        #endregion    

        /// <summary>
        /// Starts lotus notes and loads the user's mail database
        /// the first time it is requested, then returns the loaded
        /// database.
        /// </summary>
        public NotesDatabase GetNotesDatabase()
        {
            // Loads Notes and the database once per session object. Later calls reuse the instance
            // until Dispose clears it.
            if (m_notesDB == null)
            {
                log.Debug("loading notes database " + m_user.MailboxID);
                NotesApp.LoadNotes();
                m_notesDB = new NotesDatabase();
                m_notesDB.LoadDatabase(m_user.MailboxLocation, m_password, m_user.MailboxID, m_user.UserName);
            }
            return m_notesDB;
        }

        #region IMailboxSyncSession Members
        
        public object GetService(Type serviceType)
        {
            // Returns null for every service type.
            return null;
        }

        public IList GetAllContacts()
        {
            ArrayList contacts = new ArrayList(10);
            // GetResults returns null when the database or the view cannot be opened, which yields
            // an empty list here.
            NotesResults nres = GetResults();
            if (nres != null)
            {
                foreach (NotesResult nr in nres.Results)
                {
                    ContactAccount contact = GetContact(nr);
                    contacts.Add(contact);
                }
            }
            return contacts;
        }

        public IList GetModifiedContacts(DateTime modifiedSince)
        {
            ArrayList contacts = new ArrayList(10);
            // GetModifiedResults returns an empty result for a missing view instead of null, so no
            // null check is made here.
            NotesResults nres = GetModifiedResults(modifiedSince);
            foreach (NotesResult nr in nres.Results)
            {
                ContactAccount contact = GetContact(nr);
                contacts.Add(contact);
            }
            return contacts;
        }

        /// <summary>
        /// Counts entries in the iNotes_Contacts view, 0 when the mail file has no such view;
        /// errors are logged and rethrown to the caller.
        /// </summary>
        public int GetCountOfContacts()
        {
            try
            {
                // Opens the mail file through the COM session rather than the cached wrapper
                // database. The false argument means a missing file is not created.
                Domino.NotesDatabase db = m_session.GetDatabase(m_user.MailboxLocation, m_user.MailboxID, false);
                Domino.NotesView nview = db.GetView("iNotes_Contacts");
                if (nview == null)
                {
                    return 0;
                }
                Domino.NotesViewEntryCollection vec = nview.AllEntries;
                return vec.Count;
            }
            catch (Exception e)
            {
                log.Error("Error getting NotesDatabase or NoteView when getting contact count", e);
                throw;
            }
        }
        
        /// <summary>
        /// The calendar and distribution-list members ignore their arguments, returning -1 for
        /// counts and empty lists otherwise.
        /// </summary>
        public int GetCountOfCalendarEntries(DateTime baseDate)
        {
            return -1;
        }

        public IList GetAllCalendarEntries(DateTime baseDate)
        {
            return new ArrayList(0);
        }

        public IList GetModifiedCalendarEntries(DateTime baseDate, DateTime modifiedSince)
        {
            return new ArrayList(0);
        }

        public IList GetAllPersonalDistributionLists()
        {
            return new ArrayList(0);
        }

        public int GetCountOfPersonalDistributionLists()
        {
            return -1;
        }
        #endregion

        #region IMailboxSyncSession Members

        public IEnumerable<IMailMessage> GetMessages(Folder sourceFolder, MailMessageFilter filter)
        {
            // Message reading is not supported in either direction, only import.
            throw new NotSupportedException();
        }

        public IEnumerable<IMailMessage> GetModifiedMessages(Folder sourceFolder, MailMessageFilter filter, DateTime modifiedSince)
        {
            throw new NotSupportedException();
        }

        public void ImportMessage(Folder destFolder, IMailMessage message, bool recoveringMessage)
        {
            // The recoveringMessage flag is not used. The first import triggers loading of the
            // database.
            NotesMailImporter.InsertMail(GetNotesDatabase(), m_user, message, destFolder);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The debug message reads m_user.MailboxID, so m_user is cleared last. A second call finds
        /// m_notesDB null and only clears the fields again.
        /// </summary>
        public void Dispose()
        {
            m_session = null;

            if (m_notesDB != null)
            {
                log.Debug("unloading notes database " + m_user.MailboxID);
                m_notesDB.UnloadDatabase();
                m_notesDB = null;
                // Notes is unloaded after the database, reversing the load order in
                // GetNotesDatabase.
                NotesApp.UnloadNotes();
            }

            m_user = null;
        }

        #endregion

        #region private methods

        private NotesResults GetResults()
        {
            // A null return means the database or view could not be opened, unlike an empty
            // collection, which means the view had no documents. Exceptions are logged and
            // rethrown.
            NotesResults results = new NotesResults();

            try
            {
                // Retrieve the database.
                Domino.NotesDatabase db = m_session.GetDatabase(m_user.MailboxLocation, m_user.MailboxID, false);
                if (db != null)
                {
                    // Retrieve the view 
                    Domino.NotesView nview = db.GetView("iNotes_Contacts");

                    if (nview != null)
                    {
                        // Walks the view in its own order, from the first document until
                        // GetNextDocument returns null.
                        Domino.NotesDocument notesDocument = nview.GetFirstDocument();
                        while (notesDocument != null)
                        {
                            NotesResult result = NotesUtil.GetNotesResult(notesDocument);
                            results.Add(result);
                            notesDocument = nview.GetNextDocument(notesDocument);
                        }
                    }
                    else
                    {
                        // This is an expected case for new users 
                        log.Debug(string.Format("iNotes_Contacts could not be opened for user {0}.  Is this user setup to replicate contacts to the server?", m_user.DisplayName));
                        return null;
                    }
                }
                else
                {
                    log.Debug(string.Format(
                        "Unable to open database for mailbox location {0} and mailboxID {1} user {2}",
                        m_user.MailboxLocation, m_user.MailboxID, m_user.DisplayName));
                    return null;
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting NotesDatabase or NoteView", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// Keeps only documents modified after modifiedSince, as judged by Notes date comparison. A
        /// missing view, as in GetResults, gives an empty result; a missing database is not checked
        /// here, so it surfaces as an exception that is logged and rethrown.
        /// </summary>
        private NotesResults GetModifiedResults(DateTime modifiedSince)
        {
            NotesResults results = new NotesResults();

            try
            {
                // Retrieve the database.
                Domino.NotesDatabase db = m_session.GetDatabase(m_user.MailboxLocation, m_user.MailboxID, false);
                // Retrieve the view 
                Domino.NotesView nview = db.GetView("iNotes_Contacts");
                if (nview == null)
                {
                    return results;
                }
                // The machine culture is used, as for LastModified below, so Notes reads both date
                // texts in the same format.
                Domino.NotesDateTime notesDateTimeMSince = m_session.CreateDateTime(modifiedSince.ToString());


                Domino.NotesDocument notesDocument = nview.GetFirstDocument();
                while (notesDocument != null)
                {
                    // The document's LastModified is passed through ToString like modifiedSince,
                    // so both are created from text in the same format.
                    Domino.NotesDateTime notesDateTimeLastModified = m_session.CreateDateTime(notesDocument.LastModified.ToString());

                    // The difference is modifiedSince minus LastModified. For example, a cutoff of
                    // 10:00 and an edit at 10:05 gives -300 seconds, and the document is kept. An
                    // edit exactly at the cutoff gives 0 and is excluded.
                    if (notesDateTimeMSince.TimeDifference(notesDateTimeLastModified) < 0)
                    {
                        // modifiedSince is earlier than our modifiedDate
                        NotesResult result = NotesUtil.GetNotesResult(notesDocument);
                        results.Add(result);
                    }
                    notesDocument = nview.GetNextDocument(notesDocument);
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting NotesDatabase or NoteView", e);
                throw;
            }
            return results;
        }

        /// <summary>
        /// Creation and modification times are parsed with DateTime.Parse, so an unparsable value
        /// throws out of GetAllContacts or GetModifiedContacts uncaught. The cell phone falls back
        /// to PersPager only when CellPhoneNumber is the empty string.
        /// </summary>
        private ContactAccount GetContact(NotesResult result)
        {
            ContactAccount contact = new ContactAccount
            {
                contactID = result.GetProperty(NotesResult.UNIQUE_ID),
                CreatedTime = DateTime.Parse(result.GetProperty(NotesResult.CREATION_TIME)),
                LastModifiedTime = DateTime.Parse(result.GetProperty(NotesResult.MODIFIED_TIME)),
                name = result.GetProperty("FullName"),
                cellPhone = result.GetProperty("CellPhoneNumber"),
            };

            if (contact.cellPhone == "")
            {
                contact.cellPhone = result.GetProperty("PersPager");
            }

            contact.company = result.GetProperty("CompanyName");
            contact.homePhone = result.GetProperty("PhoneNumber");
            contact.homeAddress = result.GetProperty("StreetAddress");
            contact.homeCity = result.GetProperty("City");
            contact.homeState = result.GetProperty("State");
            contact.homePostalCode = result.GetProperty("Zip");
            contact.workPhone = result.GetProperty("OfficePhoneNumber");
            contact.workAddress = result.GetProperty("OfficeStreetAddress");
            contact.workCity = result.GetProperty("OfficeCity");
            contact.workState = result.GetProperty("OfficeState");
            contact.workPostalCode = result.GetProperty("OfficeZIP");
            GetEmailAddresses(contact, result);
            contact.fax = result.GetProperty("OfficeFAXPhoneNumber");
            contact.notes = result.GetProperty("Comment");
            contact.title = result.GetProperty("JobTitle");

            return contact;
        }

        /// <summary>
        /// Collects values from ten fields in a fixed order, skipping only empty strings.
        /// Duplicates across fields are all added.
        /// </summary>
        private void GetEmailAddresses(ContactAccount contact, NotesResult result)
        {
            string email = result.GetProperty("MailAddress");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("MiscPhone1");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("MiscPhone2");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("MiscPhone3");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("Work1Email");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("Work2Email");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("Work3Email");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("HomeEmail");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("OtherEmail");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

            email = result.GetProperty("SchoolEmail");
            if (email != "")
            {
                contact.emailAddresses.Add(email);
            }

        }

        /// <summary>
        /// Folder creation is not supported for Notes mailboxes.
        /// </summary>
        public void CreateFolder(string folder)
        {
            throw new NotSupportedException();
        }
        #endregion private methods
    }
}

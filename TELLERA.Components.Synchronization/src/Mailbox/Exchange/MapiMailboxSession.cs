/*
 * Exposes a MAPI mailbox as an IMailboxSyncSession. Contact, calendar and mail-folder calls go to
 * folder wrappers that are opened on first use and cached per session, keyed by name. Most
 * failures are rethrown as ApplicationException with the user name attached; the two
 * message-iterator methods instead log the failure and return an empty sequence. The session is
 * also an IServiceProvider with two lazily built services: one lists message folders and stubbed
 * messages, the other keeps an authentication token in a hidden associated message in the Inbox.
 * Dispose releases the cached folders first, then the mailbox, then the services.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using log4net;
using MapiWrapper;
using TELLERA.Components.Interop;
using System.ComponentModel.Design;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Synchronization;
using TELLERA.Utils.Collections;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange {
    
    /** 
     * Base class for MAPI users' mailboxes.
     *
     * @see IMailboxSyncSession
     */    
    internal class MapiMailboxSession : IMailboxSyncSession, IServiceProvider, IDisposable {

        /// <summary>
        /// Shared empty result returned by the list methods when the contacts or calendar folder
        /// cannot be opened, so callers get an empty list rather than null.
        /// </summary>
        private static readonly IList EMPTY_LIST = new ArrayList(0);

        // Instance Variables
        // ==================
        
        private static readonly ILog s_logger = 
            LogManager.GetLogger(typeof(MapiMailboxSession));

        /// <summary>
        /// Only passed on to MailFolder when enumerating messages (plain, modified and stubbed);
        /// folder opening and property reads go through m_mailbox instead.
        /// </summary>
        private MapiWrapper.IMapiConnection m_connection;
        private MapiWrapper.IMailbox m_mailbox;
        /// <summary> The user name associated with this session. </summary>
        private string m_userName;
        /// <summary>
        /// Cache of opened folder wrappers. Contacts and calendar are stored under the fixed keys
        /// "Contacts" and "Calendar", mail folders under Folder.Name. HybridDictionary yields null
        /// for a missing key, which the Get*Folder methods treat as not yet opened. Every value is
        /// disposed in Dispose.
        /// </summary>
        private IDictionary m_folders = new HybridDictionary();
        /// <summary>
        /// One property-map cache shared by every MailFolder this session constructs, including the
        /// short-lived ones in CreateFolder.
        /// </summary>
        private PropMapCache m_propertyMaps = new PropMapCache();
        /// <summary>
        /// Filled lazily by the SpecialFolders property, so the mailbox's entry-ID properties are
        /// read at most once per session.
        /// </summary>
        private MapiSpecialFolders m_specialFolders;

        /// <summary>
        /// Holds factory callbacks rather than instances. ServiceContainer runs a callback on the
        /// first GetService for that type and keeps the result, so each service is built once per
        /// session.
        /// </summary>
        private ServiceContainer m_serviceContainer;

        // Constructors
        // ============
        
        /**
         * @param   mailbox     The underlying mailbox.
         * @param   userName    The user name associated with the session.
         */
        internal MapiMailboxSession( MapiWrapper.IMapiConnection connection, MapiWrapper.IMailbox mailbox, string userName ) {
            // The mailbox reference must be set before services are registered, because the
            // token-store callback reads m_mailbox when it first runs, not here.
            m_connection = connection;
            m_mailbox = mailbox;
            m_userName = userName;

            m_serviceContainer = new ServiceContainer();
            m_serviceContainer.AddService(
                typeof(IMapiMailboxService), 
                ( container, serviceType ) => {
                    // The mailbox service keeps a back-reference to this session and reads its
                    // special-folder entry IDs when it is built.
                    return new MapiMailboxService(this); 
                });
            m_serviceContainer.AddService(typeof(IAuthTokenStore),
                ( container, serviceType ) => {
                    // Constructing the token store opens the Inbox and can throw
                    // ProviderException. That exception surfaces from the first GetService call
                    // for IAuthTokenStore, not from this constructor.
                    return new MapiAuthTokenStore(m_mailbox);
                });                
        }

        // Base Class Overrides
        // ====================
        
        /**
         * See comment in IDisposable.
         * <p>
         * Closes the folders and releases the mailbox and service resources.
         * </p>
         * @see IDisposable#Dispose
         */
        public void Dispose() {
            try {
                // The order is fixed: cached folder wrappers first, then the mailbox itself, then
                // the service container, so folders are released before the mailbox they were
                // opened from.
                s_logger.Debug( "Closing mailbox for " + m_userName );
                
                foreach ( IDisposable disposable in m_folders.Values ) {
                    // Each folder is disposed in its own try, so a failure on one is logged and
                    // the rest are still released before the mailbox is closed.
                    try {
                        disposable.Dispose();
                    } catch ( Exception ex ) {
                        s_logger.Warn( "Exception disposing of mailbox folder for " + m_userName, ex );
                    }
                }            
            
                m_mailbox.Close();

                if ( m_serviceContainer != null ) {
                    // ServiceContainer.Dispose also disposes any created service that implements
                    // IDisposable, which covers MapiAuthTokenStore and its open Inbox.
                    m_serviceContainer.Dispose();
                    m_serviceContainer = null;
                }
            } catch ( Exception ex ) {
                s_logger.Warn( "Exception disposing of mailbox session for " + m_userName, ex );
            } finally {
                // Runs whether or not closing succeeded, so after Dispose the session no longer
                // holds the mailbox.
                m_mailbox = null;
            }
            
            s_logger.Debug( "Mailbox closed for " + m_userName );
        }

        // IServiceProvide Members
        // =======================

        /// <see cref="System.IServiceProvider.GetService" />
        public object GetService(Type serviceType) {
            // Valid only before Dispose, which sets the container to null.
            return m_serviceContainer.GetService(serviceType);
        }

        // Properties
        // ===============
        private MapiSpecialFolders SpecialFolders {
            get {
                if (m_specialFolders == null) {
                    m_specialFolders = new MapiSpecialFolders(m_mailbox);
                }               
                return m_specialFolders;
            }
        }       

        // Private Methods
        // ===============
        
        private ContactsFolder GetContactsFolder() {
            // Casting null from a missing key leaves contactsFolder null, which triggers the
            // first-time open below.
            ContactsFolder contactsFolder = (ContactsFolder) m_folders[ "Contacts" ];
            if ( contactsFolder == null ) {
                try {
                    // If the folder cannot be opened, the COMException is logged and null is
                    // returned without caching anything, so the next call tries to open it again.
                    // Callers turn null into a zero count or an empty list.
                    contactsFolder = new ContactsFolder( m_mailbox );
                    m_folders[ "Contacts" ] = contactsFolder;
                }
                catch ( System.Runtime.InteropServices.COMException ex ) {
                    s_logger.Warn( "Contacts folder not accessible for " + m_userName + " [" +
                                   MapiErrors.ErrorText( ex.ErrorCode ) );
                }
            }
            
            return contactsFolder;
        }

        private CalendarFolder GetCalendarFolder() {
            CalendarFolder calendarFolder = (CalendarFolder) m_folders[ "Calendar" ];
            if ( calendarFolder == null ) {
                try {
                    // Same open-once and retry-on-failure pattern as GetContactsFolder: an
                    // inaccessible calendar yields null and nothing is cached.
                    calendarFolder = new CalendarFolder( m_mailbox );
                    m_folders[ "Calendar" ] = calendarFolder;
                }
                catch ( System.Runtime.InteropServices.COMException ex ) {
                    s_logger.Warn( "Calendar folder not accessible for " + m_userName + " [" +
                                   MapiErrors.ErrorText( ex.ErrorCode ) );
                }
            }
            
            return calendarFolder;
        }

        /// <summary>
        /// Unlike the contacts and calendar lookups, a mail folder that cannot be opened is an
        /// error. The COMException is logged and rethrown as ApplicationException, so callers never
        /// receive null. A null folderDesc fails at folderDesc.Name with NullReferenceException.
        /// </summary>
        private MailFolder GetMailFolder(Folder folderDesc) {
            MailFolder messageFolder = (MailFolder) m_folders[folderDesc.Name];
            if (messageFolder == null) {
                try {
                    messageFolder = new MailFolder( m_mailbox, folderDesc, m_propertyMaps);
                    m_folders[ folderDesc.Name ] = messageFolder;
                }
                catch ( System.Runtime.InteropServices.COMException ex ) {
                    s_logger.Warn( folderDesc + " folder not accessible for " + m_userName + " [" +
                                   MapiErrors.ErrorText( ex.ErrorCode ) );
                    throw new ApplicationException("Can't open folder " + folderDesc.ToString(), ex);
                }
            }
            
            return messageFolder;
        }
        
        // IMailboxSyncSession Interface Members
        // ====================================
        
        // <see cref="IMailboxSyncSession.GetCountOfContacts" />
        public int GetCountOfContacts() {
            
            // Every exception, including one from the folder's own query, is wrapped in
            // ApplicationException with the user name. An inaccessible folder is not an error and
            // counts as zero.
            try {
                ContactsFolder contactsFolder = GetContactsFolder();
                if ( contactsFolder == null ) {
                    return 0;
                }

                return contactsFolder.GetCountOfContacts();
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetCountOfContacts() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetAllContacts" />
        public IList GetAllContacts() {
            
            try {
                ContactsFolder contactsFolder = GetContactsFolder();
                if ( contactsFolder == null ) {
                    return EMPTY_LIST;
                }
                
                return contactsFolder.GetAllContacts();
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetAllContacts() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetModifiedContacts" />
        public IList GetModifiedContacts( DateTime modifiedSince ) {
            
            try {
                ContactsFolder contactsFolder = GetContactsFolder();
                if ( contactsFolder == null ) {
                    return EMPTY_LIST;
                }
                
                return contactsFolder.GetModifiedContacts( modifiedSince );
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetModifiedContacts() failed for " + m_userName, ex );
            }
        }
        
        // <see cref="IMailboxSyncSession.GetCountOfCalendarEntries" />
        public int GetCountOfCalendarEntries(DateTime baseDate) {
            
            try {
                CalendarFolder calendarFolder = GetCalendarFolder();
                if (calendarFolder == null) {
                    return 0;
                }
                
                // BaseDate is state on the cached CalendarFolder, so it must be set before each
                // query. The value stays on the shared instance until the next calendar call
                // overwrites it.
                calendarFolder.BaseDate = baseDate;
                return calendarFolder.GetCountOfCalendarEntries();
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetCountOfCalendarEntries() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetAllCalendarEntries" />
        public IList GetAllCalendarEntries(DateTime baseDate) {
            
            try {
                CalendarFolder calendarFolder = GetCalendarFolder();
                if (calendarFolder == null) {
                    return EMPTY_LIST;
                }
                // Reassigned on every call, as in GetCountOfCalendarEntries, because the folder
                // instance is shared between calendar calls.
                calendarFolder.BaseDate = baseDate;
                return calendarFolder.GetAllCalendarEntries();
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetAllCalendarEntries() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetModifiedCalendarEntries" />
        public IList GetModifiedCalendarEntries(DateTime baseDate, DateTime modifiedSince) {
            
            try {
                CalendarFolder calendarFolder = GetCalendarFolder();
                if (calendarFolder == null) {
                    return EMPTY_LIST;
                }
                // The base date comes from the caller and the modification cutoff from
                // modifiedSince; both are applied to the same cached folder.
                calendarFolder.BaseDate = baseDate;
                return calendarFolder.GetModifiedCalendarEntries(modifiedSince);
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetModifiedCalendarEntries() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetAllPersonalDistributionLists" />
        public IList GetAllPersonalDistributionLists() {
            
            try {
                ContactsFolder contactsFolder = GetContactsFolder();
                if (contactsFolder == null) {
                    return EMPTY_LIST;
                }
                
                return contactsFolder.GetAllPersonalDistributionLists();
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetAllPersonalDistributionLists() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetCountOfPersonalDistributionLists" />
        public int GetCountOfPersonalDistributionLists() {
            try {
                ContactsFolder contactsFolder = GetContactsFolder();
                if (contactsFolder == null) {
                    return 0;
                }
                
                // The wrapped message names GetPersonalDistributionListCount, the ContactsFolder
                // method, rather than this method's own name.
                return contactsFolder.GetPersonalDistributionListCount();
            }
            catch ( Exception ex ) {
                throw new ApplicationException( "GetPersonalDistributionListCount() failed for " + m_userName, ex );
            }
        }

        // <see cref="IMailboxSyncSession.GetMessages" />
        public IEnumerable<IMailMessage> GetMessages(Folder sourceFolder, MailMessageFilter filter) {
            // Argument checks sit outside the try, so null arguments surface as
            // ArgumentNullException and are not turned into an empty result.
            if (sourceFolder == null)
                throw new ArgumentNullException("sourceFolder");

            if (filter == null)
                throw new ArgumentNullException("filter");

            IEnumerable<IMailMessage> messages;
            try {
                MailFolder messageFolder = GetMailFolder(sourceFolder);
                // Any failure while opening the folder or obtaining the iterator, including the
                // ApplicationException from GetMailFolder, is logged at Info level and replaced by
                // an empty sequence.
                messages = messageFolder.GetMessages(m_connection, filter);
            } catch (Exception ex) {
                string message = string.Format(
                                     "Failed to get the message iterator from the specified folder {0}.", sourceFolder.Name);
                s_logger.Info(message, ex);

                // HACK: Just ignore the exception
                messages = Algorithms.Empty<IMailMessage>();
            }

            return messages;
        }

        /// <summary>
        /// Mirrors GetMessages but passes modifiedSince through to the folder. The null checks
        /// throw, while folder or iterator failures give an empty sequence.
        /// </summary>
        public IEnumerable<IMailMessage> GetModifiedMessages(Folder sourceFolder, MailMessageFilter filter, DateTime modifiedSince) {
            if (sourceFolder == null)
                throw new ArgumentNullException("sourceFolder");

            if (filter == null)
                throw new ArgumentNullException("filter");
        
            IEnumerable<IMailMessage> messages;
            try {
                MailFolder messageFolder = GetMailFolder(sourceFolder);
                messages = messageFolder.GetModifiedMessages(m_connection, filter, modifiedSince);
            } catch (Exception ex) {
                string message = string.Format(
                    "Failed to get the modified messages iterator from the specified folder {0}.", sourceFolder.Name);
                s_logger.Info(message, ex);

                // HACK: Just ignore the exception
                messages = Algorithms.Empty<IMailMessage>();
            }

            return messages;
        }

        // <see cref="IMailboxSyncSession.ImportMessage" />
        public void ImportMessage(Folder destFolder, IMailMessage message, bool recoveringMessage) {
            try {
                // Unlike the read methods, a failed import is logged as an error and rethrown as
                // ApplicationException, so callers see every failure. A null destFolder also ends
                // up here.
                MailFolder messageFolder = GetMailFolder(destFolder);
                messageFolder.ImportMessage(message, recoveringMessage);
            } catch (Exception ex) {
                s_logger.Error("ImportMessage() failed for " + m_userName, ex);
                throw new ApplicationException("ImportMessage() failed for " + m_userName, ex);
            }
        }

        // <see cref="IMailboxSyncSession.CreateFolder" />
        public void CreateFolder(string fullPath) {
            s_logger.Debug("Creating folder: " + fullPath);

            // The IPM subtree is opened through the lazily loaded special-folder entry IDs and
            // released through ComScope when the using block ends.
            IFolder ipmTree = OpenIPMSubtree();

            using (ComScope.Create(ipmTree)) {
                // Both separators are accepted and empty segments dropped. For example,
                // "/Inbox//Projects/A" becomes ["Inbox","Projects","A"], and an empty or
                // all-separator path creates nothing.
                string[] folders = fullPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                // Tracks the parent for the next segment. It starts at the IPM subtree and gains
                // "/name" after each folder opens successfully.
                string hierarchyPath = "@PR_IPM_SUBTREE_ENTRYID";
                string hierarchyName = null;

                // While hierarchyName is null, no parent has been established yet, so the next
                // segment is created as a user-defined folder. After that, each segment is created
                // under hierarchyPath.
                if (folders.Length > 0) {
                    int idx = 0;

                    // Special case for Inbox.
                    if ("inbox".Equals(folders[idx].ToLowerInvariant())) {
                        // A leading "Inbox" in any letter case is not created. It only sets the
                        // parent: with ["Inbox","Projects"], hierarchyPath becomes
                        // "@PR_IPM_SUBTREE_ENTRYID/inbox" and "Projects" is then created through
                        // CreateHierarchyDefinedFolder under it.
                        hierarchyName = Folder.Inbox.Name;
                        idx += 1;
                        hierarchyPath += "/inbox";
                    }

                    for (; idx < folders.Length; ++idx) {
                        string folderName = folders[idx];

                        s_logger.Debug("Folder: " + folderName + " is not found creating under parent folder: " + hierarchyPath);

                        Folder folder;

                        if (hierarchyName == null) {
                            folder = Folder.CreateUserDefinedFolder(folderName, FolderType.UserDefined);
                        } else {
                            folder = Folder.CreateHierarchyDefinedFolder(hierarchyPath, folderName);
                        }

                        try {
                            // The MailFolder is constructed only so the folder is opened or
                            // created, as the log line above puts it, and is disposed at once. It
                            // is never added to m_folders.
                            MailFolder messageFolder = new MailFolder(m_mailbox, folder, m_propertyMaps);
                            // The path and parent name advance only after the folder opened, so
                            // the next segment is placed beneath this one. For ["A","B"], "A" is
                            // user-defined and "B" goes under "@PR_IPM_SUBTREE_ENTRYID/A".
                            hierarchyPath += "/" + folderName;
                            hierarchyName = folderName;
                            messageFolder.Dispose();
                        } catch ( System.Runtime.InteropServices.COMException ex ) {
                            s_logger.Warn( folder + " folder not accessible for " + m_userName + " [" +
                                           MapiErrors.ErrorText( ex.ErrorCode ) );
                            // One inaccessible segment stops the whole operation; folders already
                            // created for earlier segments remain.
                            throw new ApplicationException("Can't open folder " + folder.ToString(), ex);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Entry IDs are compared by the mailbox rather than as strings.
        /// </summary>
        private bool CompareEntryIds( string entryId1, string entryId2 ) {
            return m_mailbox.CompareEntryIds( entryId1, entryId2 );        
        }
        
        private IEnumerable<StubbableMessageItem> GetStubbedMessages(MailScanUser user, MapiFolderInfo folderInfo) {
            // The folder is looked up by entry ID, so it is cached in m_folders under that
            // descriptor's Name and shares the session's folder lifetime.
            MailFolder folder = GetMailFolder(Folder.CreateUniqueIdFolder(folderInfo.EntryId));
            return folder.GetStubbedMessages(m_connection, user);
        } 

        private IEnumerable<TelleraMessageIdentity> GetStubbedStorageIds(MapiFolderInfo folderInfo) {
            MailFolder folder = GetMailFolder(Folder.CreateUniqueIdFolder(folderInfo.EntryId));
            return folder.GetStubbedMessageIds();
        }          
        
        // Private MAPI methods
        // ====================

        /*
         *  opens the root MAPI folder for the Information Store connected
         */
        private IFolder OpenIPMSubtree() {
            // Depends on SpecialFolders, so the first call also reads the special-folder entry
            // IDs.
            return m_mailbox.OpenFolderByEntryId( SpecialFolders.IpmSubTreeEntryId );
        }

        // Inner Types
        // ==============

        /// <summary>
        /// Service allowing access to MAPI information that the message stubbing routines require.
        /// </summary>
        class MapiMailboxService : IMapiMailboxService {
            /// <summary>
            /// Container class that IsMessageFolder accepts, compared without regard to case.
            /// </summary>
            private const string NOTE_FOLDER_CLASS = "IPF.Note";
            private readonly MapiMailboxSession m_session;
            private readonly MapiSpecialFolders m_specialFolders;

            public MapiMailboxService(MapiMailboxSession session) {
                m_session = session;
                // Reading the session's SpecialFolders here loads the entry IDs at service
                // construction, so GetInternalFolder can compare against them directly.
                m_specialFolders = m_session.SpecialFolders;
            }

            /// <see cref="IMapiMailboxService.CompareEntryIds" />
            public bool CompareEntryIds( string entryId1, string entryId2 ) {
                return m_session.CompareEntryIds( entryId1, entryId2 );        
            }

            /// <see cref="IMapiMailboxService.GetStubbedMessages" />
            public IEnumerable<StubbableMessageItem> GetStubbedMessages(MailScanUser user, MapiFolderInfo folderInfo) {
                return m_session.GetStubbedMessages(user, folderInfo);
            }

            public IEnumerable<TelleraMessageIdentity> GetStubbedStorageIds( MapiFolderInfo folderInfo ) {
                return m_session.GetStubbedStorageIds(folderInfo);
            }  
            
            /// <see cref="IMapiMailboxService.GetMessageFolders" />
            public List<MapiFolderInfo> GetMessageFolders(ICollection<FolderType> excludedFolderTypes) {
                // Returns an empty list, not null, when the IPM subtree or its child collection is
                // unavailable.
                List<MapiFolderInfo> result = new List<MapiFolderInfo>();
                IFolder ipmTree = m_session.OpenIPMSubtree();
                if (ipmTree != null) {
                    using (ComScope.Create(ipmTree)) {
                        IFolders folders = ipmTree.ChildFolders;
                        if (folders != null) {   
                            using (ComScope.Create(folders)) {
                                // Top-level folders start with an empty base path, so a top-level
                                // folder named Inbox gets the path "\Inbox".
                                GetMessageFolders(folders, result, excludedFolderTypes, "");
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Walks the tree depth-first and adds each folder before its children. A folder that
            /// is excluded or is not a message folder is skipped together with its whole subtree,
            /// because the descent happens only after both checks pass.
            /// </summary>
            private void GetMessageFolders(IFolders folders, IList<MapiFolderInfo> messageFolders, ICollection<FolderType> excludedFolderTypes, string basePath) {
                foreach (IFolder subFolder in ComScope.NewEnum<IFolder>(folders.GetEnumerator())) {
                    // Null entries from the COM enumerator are skipped rather than failing the
                    // walk.
                    if (subFolder == null) continue;                   
                    using (ComScope.Create(subFolder)) {
                        if (IsMessageFolder(subFolder)) {								
							Folder internalFolder = GetInternalFolder(subFolder);
							if (excludedFolderTypes.Contains(internalFolder.FolderType))
								continue;
								
                            // A child's path is its parent's path plus a backslash and its name.
                            // For example, "Projects" under "\Inbox" gets "\Inbox\Projects".
                            string path = basePath + "\\" + subFolder.Name;
							MapiFolderInfo mapiFolderInfo = CreateMapiFolderInfo(subFolder, internalFolder, path);                   
							messageFolders.Add(mapiFolderInfo);
														
							// Recurses with this folder's path as the new base. Each child
							// collection is released through its own ComScope when its subtree is
							// done.
							IFolders childFolders = subFolder.ChildFolders;
							if (childFolders != null) {                        
								using (ComScope.Create(childFolders)) {
									GetMessageFolders(childFolders, messageFolders, excludedFolderTypes, path);
								}
							}
						}                        
                    }            
                }
            }

            // Exclude Search Folders, RSS Feeds, etc.
            private bool IsMessageFolder( IFolder folder ) {
                bool result;
                
                // A folder without a readable container class counts as a message folder; only a
                // non-null class other than the note class rejects it.
                string containerClass = GetContainerClass(folder);
                if (containerClass == null) {
                    result = true;
                } else {
                    result = string.Compare( containerClass, NOTE_FOLDER_CLASS, StringComparison.CurrentCultureIgnoreCase ) == 0;
                }
                
                return result;
            }
                
            private Folder GetInternalFolder(IFolder folder) {                
                // Compared in turn against the deleted items, drafts, inbox, outbox and sent items
                // entry IDs. The first match returns that well-known Folder, and any other folder
                // becomes a unique-ID folder built from its own entry ID.
                string entryId = folder.GetProperty(MapiPropTags.PR_ENTRYID) as string;
                if (CompareEntryIds(entryId, m_specialFolders.DeletedItemsEntryId)) {
                    return Folder.Trash;
                }

				if (CompareEntryIds(entryId, m_specialFolders.DraftsEntryId)) {
					return Folder.Drafts;
				}

                if (CompareEntryIds(entryId, m_specialFolders.InboxEntryId)) {
                    return Folder.Inbox;
                }

				if (CompareEntryIds(entryId, m_specialFolders.OutboxEntryId)) {
					return Folder.Outbox;
				}

                if (CompareEntryIds(entryId, m_specialFolders.SentItemsEntryId)) {
                    return Folder.SentItems;
                }

                // This is also the FolderType that the caller checks against the exclusion list.
                return Folder.CreateUniqueIdFolder(entryId);
            }
            
            private static string GetContainerClass(IFolder folder) {
                string result = null;
                try {
                    // Any failure to read the property is swallowed and reported as null, which
                    // IsMessageFolder then treats as a message folder.
                    result = folder.GetProperty(MapiPropTags.PR_CONTAINER_CLASS) as string;
                } catch (Exception) {
                    // ignore
                }
                return result;
            }   
			
            private MapiFolderInfo CreateMapiFolderInfo(IFolder folder, Folder internalFolder, string path) {
                // A missing display name or entry ID becomes an empty string, so MapiFolderInfo is
                // never built with null for either.
                string displayName = (folder.GetProperty(MapiPropTags.PR_DISPLAY_NAME) as string) ?? string.Empty;
                string entryId = (folder.GetProperty(MapiPropTags.PR_ENTRYID) as string) ?? string.Empty;
                return new MapiFolderInfo(displayName, entryId, path, internalFolder.FolderType);             
            }           
        }
        
        /// <summary>
        /// Utility class to simplify retrieval of special folders
        /// </summary>
        private class MapiSpecialFolders {
            private string m_ipmSubTreeEntryId;
            private string m_sentItemsEntryId;
            private string m_deletedItemsEntryId;
            private string m_outboxEntryId;
            private string m_draftsEntryId;
            private string m_inboxEntryId;
        
            public MapiSpecialFolders(IMailbox mailbox) {
                // The first four IDs are store-level properties of the mailbox. A missing or
                // non-string value becomes an empty string, so no property getter returns null.
                m_ipmSubTreeEntryId = (mailbox.GetProperty( MapiPropTags.PR_IPM_SUBTREE_ENTRYID ) as string) ?? string.Empty;
                m_sentItemsEntryId = (mailbox.GetProperty( MapiPropTags.PR_IPM_SENTMAIL_ENTRYID ) as string) ?? string.Empty;
                m_deletedItemsEntryId = (mailbox.GetProperty( MapiPropTags.PR_IPM_WASTEBASKET_ENTRYID ) as string) ?? string.Empty;
                m_outboxEntryId = (mailbox.GetProperty( MapiPropTags.PR_IPM_OUTBOX_ENTRYID ) as string) ?? string.Empty;

                // These two start empty so they remain empty if opening the Inbox fails below.
                m_inboxEntryId = string.Empty;
                m_draftsEntryId = string.Empty;

                try {
                    IFolder inbox = mailbox.OpenInbox();
                    if (inbox != null) {
                        using (ComScope.Create(inbox)) { 
                            // Both IDs are read from the opened Inbox: its own entry ID, and the
                            // drafts entry ID that is stored as a property on it.
                            m_inboxEntryId = MapiUtility.GetPropertyValue(inbox, MapiPropTags.PR_ENTRYID, string.Empty);
                            m_draftsEntryId = MapiUtility.GetPropertyValue(inbox, MapiPropTags.PR_IPM_DRAFTS_ENTRYID, string.Empty);
                        }
                    }
                } catch (Exception ex) {
                    // Only the inbox and drafts lookup is guarded here; a failure reading the four
                    // store-level properties above propagates out of the constructor.
                    s_logger.Warn("Failed to retrieve entry ID.", ex);
                }
            }
            
            public string IpmSubTreeEntryId {
                get { return m_ipmSubTreeEntryId; }
            }
            
            public string InboxEntryId {
                get { return m_inboxEntryId; }
            }            
            
            public string SentItemsEntryId {
                get { return m_sentItemsEntryId; }
            }
            
            public string DeletedItemsEntryId {
                get { return m_deletedItemsEntryId; }
            }
            
            public string OutboxEntryId {
                get { return m_outboxEntryId; }
            }
            
            public string DraftsEntryId {
                get { return m_draftsEntryId; }
            }
        }
        
        private class MapiAuthTokenStore : IAuthTokenStore, IDisposable {
            private const string TOKEN_MESSAGE_SUBJECT = "Authentication";
            
            /// <summary>
            /// Inbox handle kept open for the store's lifetime. Setting it to null in Dispose is
            /// what makes StoreToken and HasToken throw ObjectDisposedException.
            /// </summary>
            private IFolder m_folder;
            /// <summary>
            /// Mapped tag for the token property, resolved once in the constructor and used for the
            /// search restriction, the write and the read.
            /// </summary>
            private uint m_propId;
            private ILog m_logger = LogManager.GetLogger(typeof(MapiAuthTokenStore));
            
            /// <summary>
            /// Opens the inbox and maps the TELLERA named properties on it, creating them if needed.
            /// Throws ProviderException when the inbox cannot be opened or any named property stays
            /// unmapped, so a store that constructs successfully always has a usable m_propId.
            /// </summary>
            public MapiAuthTokenStore(IMailbox mailbox) {
                m_folder = mailbox.OpenInbox();
                if (m_folder == null) {
                    m_logger.Error("Unable to open Inbox to store the token");
                    throw new ProviderException("Unable to open Inbox to store the token");
                }
                
                NamedPropMap namedProps = NamedPropMap.Create(m_folder, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.ExtensionProperties), true);
                if (namedProps.HasUnmappedEntries()) {
                    m_logger.Error("Unable to configure properties for authentication info");
                    throw new ProviderException("Unable to configure properties for authentication info");
                }
                
                m_propId = namedProps.GetMappedTag(TELLERANamedProps.ExtensionProperties.MESSAGE_AUTH_TOKEN);
            }
            
            /// <summary>
            /// Reuses the existing token message if one is found, otherwise creates a new
            /// associated (hidden folder-level) message. Either way the same write path sets
            /// subject, class and token, so repeated calls update a single message.
            /// </summary>
            public void StoreToken(string authToken) {
                if (m_folder == null) {
                    m_logger.Error("Can't use IAuthTokenStore after session was disposed.");
                    throw new ObjectDisposedException( "Can't use IAuthTokenStore after session was disposed." );
                }
                
                IMapiMessage message = FindTokenMessage();
                if (message == null) {
                    message = m_folder.CreateAssociatedMessage();
                }
                
                using (ComScope.Create(message)) {
                    WriteTokenMessage(message, authToken);
                }
            }
            
            /// <summary>
            /// True only when a token message exists and its token property holds a non-empty
            /// string; a message whose property is missing or empty yields false.
            /// </summary>
            public bool HasToken() {
                if (m_folder == null) {
                    m_logger.Error("Can't use IAuthTokenStore after session was disposed.");
                    throw new ObjectDisposedException( "Can't use IAuthTokenStore after session was disposed." );
                }
            
                IMapiMessage message = FindTokenMessage();
                if (message == null) {
                    return false;
                } 
                
                bool hasToken;
                using (ComScope.Create(message)) {
                    string authToken = message.GetProperty(m_propId) as string;
                    hasToken = authToken != null && authToken.Length > 0;
                }
                return hasToken;
            }
            
            public void Dispose() {
                if (m_folder != null) {
                    // The Inbox is released through a ComScope created just for this, then the
                    // field is cleared so later calls fail fast.
                    ComScope.Create(m_folder).Dispose();
                    m_folder = null;
                }
            }
            
            private IMapiMessage FindTokenMessage() {
                // The message class and subject restrictions match what WriteTokenMessage stores,
                // which is how a previously written token is found again. The flag values passed
                // to AddRestriction are used as given.
                m_folder.RestrictIpmClass("IPC.DalroNex.ExtensionInternal");
                m_folder.AddRestriction(MapiPropTags.PR_SUBJECT, 4u, TOKEN_MESSAGE_SUBJECT);
                m_folder.AddRestriction(this.m_propId, uint.MaxValue, null);
                
                // Only the entry ID and subject columns are requested; the subject sits at index 1
                // and is read below.
                IResultSet results = m_folder.GetAssociatedObjects(
                    new uint[] {
                        (uint)MapiPropTags.PR_ENTRYID, 
                        (uint)MapiPropTags.PR_SUBJECT
                    }
                );
                
                using (ComScope.Create(results)) {
                    // Returns on the first matching row, so at most one token message is used even
                    // if several match.
                    while (results.MoveNext()) {
                        IRow row = results.Current();
                        using (ComScope.Create(row)) {
                            ResultRowAdapter rowAdapter = new ResultRowAdapter(row, m_folder);
                            using (rowAdapter) {
                                // get the PR_SUBJECT to ensure we have the whole row, but ignore its value
                                rowAdapter.GetString(1);
                                // The message is detached before the adapter's using block ends,
                                // so disposing the adapter does not release it. The caller owns
                                // the returned message and wraps it in ComScope.
                                return rowAdapter.DetachMessage();
                            }
                        }
                    }
                }
                
                return null;
            }
            
            public void WriteTokenMessage(IMapiMessage message, string authToken) {
                m_logger.Debug("   Writing token message");
                // Subject and message class here must stay equal to the restrictions in
                // FindTokenMessage, or the saved message will not be found on the next call and a
                // second one will be created.
                message.Subject = MapiAuthTokenStore.TOKEN_MESSAGE_SUBJECT;

                message.SetProperty(this.m_propId, authToken);
                message.SetProperty(MapiPropTags.PR_ATTR_HIDDEN, true);
                message.SetProperty(MapiPropTags.PR_MESSAGE_CLASS, "IPC.DalroNex.ExtensionInternal");
                
                // Nothing is persisted until Save is called; all properties set above are written
                // together.
                message.Save();
                m_logger.Debug("   Token message save was called");
            }
        }
    }
}

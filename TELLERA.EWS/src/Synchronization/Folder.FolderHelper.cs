using log4net;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Per-mailbox helper over one ExchangeService; finds, counts and creates folders and items and
    /// caches bound folders for that mailbox.
    /// </summary>
    public class FolderHelper : IFolderHelper
    {
        private ILog _logger = LogManager.GetLogger(typeof(FolderHelper));

        /// <summary>
        /// Exchange service
        /// </summary>
        private readonly ExchangeService _service;

        /// <summary>
        /// Mailbox for which this folder helper was built
        /// </summary>
        private readonly string _mailbox;
        /// <summary>
        /// Guards OpenOrCreateFolder so two callers cannot both miss a folder and create
        /// duplicates.
        /// </summary>
        private readonly object _syncobj = new object();

        /// <summary>
        /// Cache created per folder helper instance
        /// </summary>
        private readonly IFolderCache _folderCache = new FolderCache();

        public FolderHelper(ExchangeService service, string mailbox)
        {
            _service = service;
            _mailbox = mailbox;
            _logger.Debug("Folder helper created");
        }

        /// <summary>
        /// Allows to iterate through all folder items
        /// </summary>
        /// <param name="parentFolderId">Parent folder id</param>
        /// <param name="propertiesToLoad">Properties set to load for every item</param>
        /// <param name="filter">Filter for items</param>
        /// <returns>List of items</returns>
        public IEnumerable<Item> FindAllItems(FolderId parentFolderId,
            PropertySet propertiesToLoad = null, SearchFilter filter = null, IDictionary<PropertyDefinitionBase, SortDirection> orderByCollection = null)
        {
            _logger.Debug("Begin find all items in folder with id='" + parentFolderId + "'");

            var results = new List<Item>();
            // Asks for as many items as possible per page; the server may still cap the page, so
            // paging continues until NextPageOffset is null.
            ItemView view = new ItemView(Int32.MaxValue);
            // Defaults to ids only to keep each page small; callers load more properties only when
            // they need them.
            view.PropertySet = propertiesToLoad ?? PropertySet.IdOnly;

            if (orderByCollection != null)
            {
                foreach (var sortProperty in orderByCollection)
                {
                    view.OrderBy.Add(sortProperty.Key, sortProperty.Value);
                }
            }

            do
            {
                var searchResults = _service.FindItems(parentFolderId, filter, view);
                results.AddRange(searchResults.Items);

                if (searchResults.NextPageOffset != null)
                {
                    // Next request starts where the server said this page ended, e.g. offset 1000
                    // after a 1000-item page.
                    view.Offset = (int)searchResults.NextPageOffset;
                    _logger.Debug("Found " + searchResults.Items.Count + " results in folder with id='" + parentFolderId + "'");
                }
                else
                    break;
            } while (true);

            _logger.Debug("Totally found " + results.Count + " results in folder with id='" + parentFolderId + "'");

            return results;
        }

        public IEnumerable<Folder> FindAllFolders(FolderId parentFolderId,
            PropertySet propertiesToLoad = null, SearchFilter filter = null)
        {
            var results = new List<Folder>();
            // Same paging rule as FindAllItems, for direct child folders only.
            FolderView view = new FolderView(Int32.MaxValue);
            view.PropertySet = propertiesToLoad ?? PropertySet.IdOnly;

            while (true)
            {
                FindFoldersResults searchResults = _service.FindFolders(parentFolderId, filter, view);
                results.AddRange(searchResults.Folders);

                if (searchResults.NextPageOffset != null)
                {
                    view.Offset = (int)searchResults.NextPageOffset;
                }
                else
                    break;
            }

            return results;
        }

        /// <summary>
        /// Allows to iterate through EWS folder items of specified type
        /// </summary>
        /// <typeparam name="T">Type of items</typeparam>
        /// <param name="folderId">Folder id</param>
        /// <param name="filter">Filter</param>
        /// <returns>List of EWS folder elements of specified type</returns>
        private IEnumerable<T> GetFolderItems<T>(FolderId folderId, SearchFilter filter) where T : Item
        {
            // Cast throws if the folder holds an item not of type T.
            return FindAllItems(folderId, filter: filter).Cast<T>();
        }

        /// <summary>
        /// Recursively gets items of specified folder and subfolders,
        ///     filters them with specified filter
        /// </summary>
        /// <typeparam name="T">Type of item</typeparam>
        /// <param name="folderId">Folder id</param>
        /// <param name="filter">Filter</param>
        /// <returns>Items</returns>
        public IEnumerable<T> RecursiveGetFolderItems<T>(FolderId folderId, SearchFilter filter) where T : Item
        {
            // Materialised into a list so each level's items are fetched once, before descending.
            var items = new List<T>(GetFolderItems<T>(folderId, filter));

            // One folder search per folder in the tree, so cost grows with tree size.
            var subFolders = FindAllFolders(folderId);

            foreach (var subFolder in subFolders)
            {
                items.AddRange(RecursiveGetFolderItems<T>(subFolder.Id, filter));
            }
            return items;
        }

        /// <summary>
        /// Calculates items count of specified folder
        /// </summary>
        /// <param name="folderId">Folder id</param>
        /// <param name="filter">Filter</param>
        /// <returns>Items count</returns>
        private int GetFolderItemsCount(FolderId folderId, SearchFilter filter)
        {
            ItemView view = new ItemView(Int32.MaxValue);
            view.PropertySet = PropertySet.IdOnly;
            var items = _service.FindItems(folderId, filter, view);
            // TotalCount is the server's full match count, so the page size does not limit the
            // result.
            return items.TotalCount;
        }

        /// <summary>
        /// Recursively calculates items count of specified folder and all its subfolders,
        ///     filtered with specified filter
        /// </summary>
        /// <param name="folderId">Folder id</param>
        /// <param name="filter">Filter</param>
        /// <returns>Items count</returns>
        public int RecursiveGetFolderItemsCount(FolderId folderId, SearchFilter filter)
        {
            int count = GetFolderItemsCount(folderId, filter);

            var subFolders = FindAllFolders(folderId);
            foreach (var subFolder in subFolders)
            {
                // Adds each subfolder's total, covering the whole subtree.
                count += RecursiveGetFolderItemsCount(subFolder.Id, filter);
            }

            return count;
        }

        /// <summary>
        /// Opens subfolder with specified name or creates new one if not exists
        /// </summary>
        /// <param name="name">New folder name</param>
        /// <param name="parentFolder">Parent folder</param>
        /// <returns>Subfolder</returns>
        public Folder OpenOrCreateFolder(string name, Folder parentFolder)
        {
            lock (_syncobj)
            {

                _logger.Debug("Begin OpenOrCreateFolder '" + name + "'");

                StringBuilder sb = new StringBuilder();

                // Both slash kinds separate path parts, e.g. "Inbox/Archive\2020" gives three
                // levels, each searched or created under the previous one.
                string[] foldersInPath = name.Split(new[] { '/', '\\' });

                foreach (string folder in foldersInPath)
                {
                    var searchFilter = new List<SearchFilter>();

                    // Kept before parentFolder is reassigned so a missing folder is created under
                    // the previous level.
                    var parentFolderId = parentFolder.Id;

                    // This token restarts the walk at the message folder root instead of searching
                    // by name.
                    if (folder.Equals("@PR_IPM_SUBTREE_ENTRYID"))
                    {
                        _logger.Debug(string.Format("Begin bind to '@PR_IPM_SUBTREE_ENTRYID'"));
                        parentFolder = Folder.Bind(_service, WellKnownFolderName.MsgFolderRoot);
                        _logger.Debug(string.Format("End bind to '@PR_IPM_SUBTREE_ENTRYID'"));
                    }
                    else
                    {
                        _logger.Debug("Begin search folder DisplayName='" + folder + "'");
                        searchFilter.Add(new SearchFilter.IsEqualTo(FolderSchema.DisplayName, folder));
                        var searchFilterCollection = new SearchFilter.SearchFilterCollection(LogicalOperator.And, searchFilter);

                        // Only the first display-name match is used; with duplicates the choice is
                        // up to the server.
                        parentFolder = _service.FindFolders(parentFolderId, searchFilterCollection, new FolderView(1)).FirstOrDefault();
                        _logger.Debug("End search folder DisplayName='" + folder + "'");
                    }

                    if (parentFolder == null)
                    {
                        // sb holds the path walked so far, used only for this log line.
                        _logger.InfoFormat("Folder {0} doesn't exist in parent folder {1}, so will create new one", folder, sb);
                        parentFolder = new Folder(_service);
                        parentFolder.DisplayName = folder;
                        parentFolder.Save(parentFolderId);
                    }

                    // Appended after each level so the log shows the parent path of the next part.
                    sb.Append(folder + "\\");

                }

                _logger.Debug("End OpenOrCreateFolder '" + name + "'");

                // Returns the last folder in the path; an empty name still gives one part,
                // searched as an empty display name.
                return parentFolder;
            }
        }

        /// <summary>
        /// Opens Outlook folder by its entry id,
        ///     uses folder cache not to re-open folder each time for the same entry id
        /// </summary>
        /// <param name="entryId">Folder entry id</param>
        /// <returns>EWS folder</returns>
        public Folder OpenByEntryId(byte[] entryId)
        {
            // Base64 form of the entry id is both the cache key and the value compared against the
            // entry id property.
            var base64EntryId = Convert.ToBase64String(entryId);

            // Cache key pairs mailbox with entry id, so one cache entry never serves another
            // mailbox.
            if (!_folderCache.ContainsFolder(_mailbox, base64EntryId))
            {
                _logger.Debug("Return from EWS folderwith entryId " + base64EntryId + " and put to cache");

                var rootFolder = Folder.Bind(_service, WellKnownFolderName.MsgFolderRoot);

                var foundFolder = RecursiveSearchFolderByEntryId(rootFolder, base64EntryId);
                
                if (foundFolder == null)
                {
                    _logger.Warn("Couldn't find folder by entry id " + base64EntryId);
                    // Misses are not cached, so a missing id triggers a full tree search on every
                    // call.
                    return null;
                }
                
                _folderCache.PutFolder(_mailbox, base64EntryId, foundFolder);
            }
            else
            {
                _logger.Debug("Return from cache" + " folder with entryId = " + base64EntryId);
            }
            return _folderCache.GetFolder(_mailbox, base64EntryId);
        }
      
        

        /// <summary>
        /// Binds to EWS folder by its WellKnownFolderName,
        ///     uses folder cache not to bind every time
        /// </summary>
        /// <param name="wellKnownFolderName">Well known folder name</param>
        /// <returns>EWS folder</returns>
        public Folder BindToWellKnownFolder(WellKnownFolderName wellKnownFolderName)
        {

            // The enum name is the cache key and shares the key space with entry-id keys for this
            // mailbox.
            var wellKnownFolderNameString = wellKnownFolderName.ToString();

            if (!_folderCache.ContainsFolder(_mailbox, wellKnownFolderNameString))
            {
                _logger.Debug("Return from EWS folder " + wellKnownFolderName + " and put to cache");
                var foundFolder = Folder.Bind(_service, wellKnownFolderName);
                _folderCache.PutFolder(_mailbox, wellKnownFolderNameString, foundFolder);
            }
            else
            {
                _logger.Debug("Return from cache" + " " + wellKnownFolderName);
            }

            return _folderCache.GetFolder(_mailbox, wellKnownFolderNameString);
        }

        /// <summary>
        /// Wrapper for EWS Folder Bind method
        /// </summary>
        /// <param name="wellKnownFolderName">Well known folder name</param>
        /// <param name="propertySet">Properties to load</param>
        /// <returns>EWS folder</returns>
        public Folder BindToWellKnownFolder(WellKnownFolderName wellKnownFolderName, PropertySet propertySet)
        {
            // Uncached, unlike the single-argument overload, since the property set may differ per
            // call.
            return Folder.Bind(_service, wellKnownFolderName, propertySet);
        }

        /// <summary>
        /// Gets calendar folder
        /// </summary>
        /// <returns>Calendar folder</returns>
        public CalendarFolder GetCalendarFolder()
        {
            return CalendarFolder.Bind(_service, WellKnownFolderName.Calendar);
        }

        /// <summary>
        /// Recursively search folder by entry id property
        /// </summary>
        private Folder RecursiveSearchFolderByEntryId(Folder parentFolder, string base64EntryId)
        {
            // Checks only direct children first, then descends depth first; the first match found
            // wins.
            var foundFolder = parentFolder.FindFolders(new SearchFilter.IsEqualTo(ExtendedProperties.PR_ENTRYID,
                base64EntryId), new FolderView(1)).FirstOrDefault();

            if (foundFolder != null) return foundFolder;
            //recursive descent
            var subFolders = FindAllFolders(parentFolder.Id);

            foreach (var subFolder in subFolders)
            {
                var subFound = RecursiveSearchFolderByEntryId(subFolder, base64EntryId);

                if (subFound != null)
                    return subFound;
            }

            return null;
        }

        public EmailMessage CreateNewEmailMessage()
        {
            return new EmailMessage(_service);
        }
        public EwsMailMessage CreateMessage(EmailMessage emailMessage)
        {
            return new EwsMailMessage(emailMessage, _service);
        }
    }
}

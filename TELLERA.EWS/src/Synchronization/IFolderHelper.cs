using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Finds, counts and creates the folders and items of one mailbox (FolderHelper).
    /// </summary>
    public interface IFolderHelper
    {
        IEnumerable<Item> FindAllItems(FolderId parentFolderId, PropertySet propertiesToLoad = null, SearchFilter filter = null,
            IDictionary<PropertyDefinitionBase, SortDirection> orderByCollection = null);
        IEnumerable<Folder> FindAllFolders(FolderId parentFolderId, PropertySet propertiesToLoad = null, SearchFilter filter = null);
        IEnumerable<T> RecursiveGetFolderItems<T>(FolderId folderId, SearchFilter filter) where T : Item;
        int RecursiveGetFolderItemsCount(FolderId folderId, SearchFilter filter);
        Folder OpenOrCreateFolder(string name, Folder parentFolder);
        Folder OpenByEntryId(byte[] entryId);
        Folder BindToWellKnownFolder(WellKnownFolderName wellKnownFolderName);
        Folder BindToWellKnownFolder(WellKnownFolderName wellKnownFolderName, PropertySet propertySet);
        CalendarFolder GetCalendarFolder();
        EmailMessage CreateNewEmailMessage();
        EwsMailMessage CreateMessage(EmailMessage emailMessage);
    }
}

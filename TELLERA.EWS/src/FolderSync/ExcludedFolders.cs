using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.FolderSync
{
    /// <summary>
    /// The well-known folders of a mailbox that folder sync leaves out, keyed by their folder id
    /// (FolderId.ToString()). Deleted Items and every folder under it are left out of the hierarchy;
    /// Drafts and Outbox stay in the hierarchy, but their items are not synced.
    /// </summary>
    public class ExcludedFolders
    {
        private static readonly WellKnownFolderName[] ExcludedFromFolderSync = { WellKnownFolderName.DeletedItems };
        private static readonly WellKnownFolderName[] ExcludedFromFolderItemsSync = { WellKnownFolderName.Drafts, WellKnownFolderName.Outbox };

        public HashSet<string> GetFoldersToBeExcludedFromFolderSync(ExchangeService service, string primarySmtpAddress)
        {
            var excluded = new HashSet<string>();
            foreach (WellKnownFolderName name in ExcludedFromFolderSync)
            {
                Folder folder = Folder.Bind(service, new FolderId(name), PropertySet.IdOnly);
                excluded.Add(folder.Id.ToString());
                foreach (Folder child in folder.FindFolders(new FolderView(int.MaxValue) { Traversal = FolderTraversal.Deep, PropertySet = PropertySet.IdOnly }))
                {
                    excluded.Add(child.Id.ToString());
                }
            }
            return excluded;
        }

        public Dictionary<string, string> GetFoldersToBeExcludedFromFolderItemsSync(ExchangeService service, string primarySmtpAddress)
        {
            var excluded = new Dictionary<string, string>();
            foreach (WellKnownFolderName name in ExcludedFromFolderItemsSync)
            {
                excluded[Folder.Bind(service, new FolderId(name), PropertySet.IdOnly).Id.ToString()] = name.ToString();
            }
            return excluded;
        }
    }
}

/*
 * Caches EWS Folder objects by mailbox and key in one static dictionary, so every FolderCache
 * instance shares the same entries for the life of the process; each access takes a lock on that
 * dictionary.
 */
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
	public class FolderCache : IFolderCache
	{
		private static readonly Dictionary<string, Folder> Folders = new Dictionary<string, Folder>();

		private string GetCompositeKey(string mailbox, string key)
		{
			// Joined with no separator, so mailbox "a@x" and key "Inbox" give "a@xInbox".
			return mailbox + key;
		}

		public Folder GetFolder(string mailbox, string key)
		{
			lock (Folders)
			{
				var compositeKey = GetCompositeKey(mailbox, key);
				return Folders.ContainsKey(compositeKey) ? Folders[compositeKey] : null;
			}
		}

		/// <summary>
		/// Putting an existing key replaces the stored folder, so the latest put wins.
		/// </summary>
		public void PutFolder(string mailbox, string key, Folder folder)
		{
			lock (Folders)
			{
				var compositeKey = GetCompositeKey(mailbox, key);

				if (Folders.ContainsKey(compositeKey) == false)
				{
					Folders.Add(compositeKey, folder);
				}
				else
				{
					Folders[compositeKey] = folder;
				}
			}
		}

		public bool ContainsFolder(string mailbox, string key)
		{
			lock (Folders)
			{
				var compositeKey = GetCompositeKey(mailbox, key);
				return Folders.ContainsKey(compositeKey);
			}
		}
	}
}

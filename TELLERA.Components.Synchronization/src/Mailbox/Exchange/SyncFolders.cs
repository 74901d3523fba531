/*
 * Walks a MAPI folder tree and collects converted rows. Each folder's view is cleared and
 * restricted, with normal or alternative restrictions as the flag says. Then all rows, or only
 * those modified since a time, are read, converted by the subclass, and appended to a shared list
 * before the walk recurses into the children. Every row, result set, child folder and child list
 * is closed or released as soon as it is done. SyncFolder opens one root folder by property tag or
 * name, exposes count and fetch calls over it, and closes it on Dispose.
 */
using System;
using System.Collections;
using TELLERA.Components.Interop;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	public abstract class SyncObjectContainer
	{
        public bool UseAlternativeRestrictions { get; set; }

        private const string RECIPIENT_CACHE_FOLDER_NAME = @"Recipient Cache";

		public bool SkipRecipientCacheFolder { get; set; }

        private uint[] m_propIDs;

        protected abstract uint[] GetPropertiesToQuery();

        /// <summary>
        /// Asks the subclass for its property list on first use and reuses it afterwards; a null
        /// answer is asked for again next time.
        /// </summary>
        protected uint[] Properties
        {
            get
            {
                if (m_propIDs == null)
                {
                    m_propIDs = GetPropertiesToQuery();
                }
                return m_propIDs;
            }
        }

        protected abstract void SetRestrictions(MapiWrapper.IFolder folder);

        protected abstract object ConvertObject(MapiWrapper.IRow row);

        protected abstract void SetAlternativeRestrictions(MapiWrapper.IFolder folder);

        private void RestrictFolderView(MapiWrapper.IFolder folder)
        {
            // Clearing first keeps a restriction set on an earlier pass from remaining on the
            // folder when the other kind is applied.
            folder.ClearRestrictions();
            if (UseAlternativeRestrictions)
            {
                this.SetAlternativeRestrictions(folder);
            }
            else
            {
                SetRestrictions(folder);
            }
        }

		/// <summary>
		/// Sums the restricted contents count of the folder and all descendants; unlike
		/// RecursiveGetObjects it does not skip the recipient cache folder.
		/// </summary>
		protected int RecursiveCount(MapiWrapper.IFolder folder)
		{
			RestrictFolderView(folder);
			int count = folder.GetContentsCount();

            MapiWrapper.IFolders childList = folder.ChildFolders;
            foreach (MapiWrapper.IFolder subFolder in ComScope.NewEnum<MapiWrapper.IFolder>(childList.GetEnumerator()))
			{
				try
				{
					count += RecursiveCount(subFolder);
				}
				finally
				{
					subFolder.Close();
                    ComScope.Create(subFolder).Dispose();
				}
			}
            ComScope.Create(childList).Dispose();

			return count;
		}

		private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(SyncObjectContainer));

		protected void RecursiveGetObjects(MapiWrapper.IFolder folder, DateTime modTime, IList entries)
		{
			RestrictFolderView(folder);
			MapiWrapper.IResultSet rows = null;
			try
			{
                // DateTime.MinValue serves as the marker for fetching every object instead of only
                // modified ones.
                if (modTime == DateTime.MinValue)
                {
                    rows = folder.GetAllObjects(this.Properties);
                }
                else
                {
					rows = folder.GetModifiedObjects(modTime, this.Properties);
                }
				while (rows.MoveNext())
				{
					MapiWrapper.IRow row = rows.Current();
					object entry = ConvertObject(row);
					if (entry != null)
					{
						entries.Add(entry);
					}
                    // Each row is released right after conversion, whether or not it produced an
                    // entry.
                    ComScope.Create(row).Dispose();
				}
			}
			catch (UnmappedPropertyException ex)
			{
				// Only this folder's rows are abandoned; execution continues, so its child folders
				// are still walked.
				s_logger.Debug("Named property " + ex.Message + " not found, skipping folder", ex);
			}
			finally
			{
				if (rows != null)
				{
					rows.Close();
                    ComScope.Create(rows).Dispose();
				}
			}
            MapiWrapper.IFolders childFolders = folder.ChildFolders;
            foreach (MapiWrapper.IFolder child in ComScope.NewEnum<MapiWrapper.IFolder>(childFolders.GetEnumerator()))
			{
				if(SkipRecipientCacheFolder)
				{
					string childFolderName = Convert.ToString(child.Name);
					// With the flag set, a child named "Recipient Cache" in any letter case is not
					// walked.
					if(childFolderName.Equals(RECIPIENT_CACHE_FOLDER_NAME, StringComparison.InvariantCultureIgnoreCase))
					{
						continue;
					}
				}
				try
				{
					RecursiveGetObjects(child, modTime, entries);
				}
				finally
				{
					child.Close();
                    ComScope.Create(child).Dispose();
				}
			}
            ComScope.Create(childFolders).Dispose();
		}
	}

	public abstract class SyncFolder : SyncObjectContainer, IDisposable
	{
		private readonly MapiWrapper.IFolder m_folder;

		/// <summary>
		/// Starting capacity for GetAllObjects' list; GetCount replaces it with the latest
		/// recursive count.
		/// </summary>
		private int m_lastCount = 25;

        protected SyncFolder(MapiWrapper.IMailbox mailbox, MapiPropTags folderProperty)
		{
            m_folder = mailbox.OpenFolderByProperty((uint)folderProperty);
		}

		protected SyncFolder(MapiWrapper.IMailbox mailbox, string folderName)
		{
			m_folder = mailbox.OpenFolderByName(folderName);
		}

		protected MapiWrapper.IFolder Folder
		{
			get { return m_folder; }
		}

		public IList GetAllObjects()
		{
			ArrayList entries = new ArrayList(m_lastCount);
			RecursiveGetObjects(m_folder, DateTime.MinValue, entries);
			return entries;
		}

		public IList GetModifiedObjects(DateTime modifiedSince)
		{
			ArrayList entries = new ArrayList(5);
			RecursiveGetObjects(m_folder, modifiedSince, entries);
			return entries;
		}

		public int GetCount()
		{
			int count = RecursiveCount(m_folder);
			m_lastCount = count;
			return count;
		}

		#region IDisposable Members

		/// <summary>
		/// Closes and releases only the root folder; child folders are already closed during each
		/// walk.
		/// </summary>
		public void Dispose()
		{
			m_folder.Close();
            ComScope.Create(m_folder).Dispose();
		}
		#endregion
	}
}

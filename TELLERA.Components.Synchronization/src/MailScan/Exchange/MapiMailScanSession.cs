/*
 * Turns the messages of one mailbox folder into mail scan items for the Exchange scan session,
 * reading them through the mailbox sync session. Both enumeration overrides build a
 * MailMessageFilter from a date range plus the size, attachment and message-class settings in
 * Config. They address the folder by its entry ID and wrap each returned message with
 * CreateMailScanItem. Both are iterators, so no filter is built and no mailbox call runs until the
 * caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using log4net;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.Mailbox;
using ProviderDesc = TELLERA.Components.Synchronization.ProviderDesc;
using Range = TELLERA.Components.Utils.Range<System.DateTime>;
namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
	/// <summary>
	/// Provides mail scan sessions for Exchange user accounts, using MAPI
	/// as the underlying API.
	/// </summary>
	public class MapiMailScanSession : MapiScanSession<MailScanItem> 
	{
		public MapiMailScanSession(ProviderDesc providerDesc 
			, MapiMailScanSessionConfig config, IProviderManager manager)
			: base(providerDesc, config, manager) 
		{
		}

		#region MapiMailScanSession Members

		/// <summary>
		/// Yields only the messages in messageRange that changed after modifiedSince, one item for
		/// each message the sync session returns.
		/// </summary>
		protected override IEnumerable<MailScanItem> GetModifiedMessages(
			MailScanUser user, IMailboxSyncSession syncSession
			, MapiFolderInfo folder, Range messageRange
			, DateTime modifiedSince)
		{
			// create filter to select message to retrieve
			MailMessageFilter messageFilter = new MailMessageFilter(
				messageRange
				, Config.MinimumMessageSize
				, Config.MaximumMessageSize
				, this.Config.SearchOnlyMailWithAttachments
				, this.Config.SearchOnlyStandardMessageClass);
			
			foreach (IMailMessage message in syncSession.GetModifiedMessages(
				MapFolderInfo(folder), messageFilter
				, modifiedSince))
			{
				yield return CreateMailScanItem(
					user, message, folder.ContainsSentItems, folder.FolderPath);
			}
		}

		/// <summary>
		/// Runs up to two passes: first every message in messageRange, then, when
		/// SearchModifiedTime is set, the messages modified since Config.ModifiedTime within the
		/// last ModifiedInterval. A message that matches both passes is yielded once by each.
		/// </summary>
		protected override IEnumerable<MailScanItem> GetAllMessages(
			MailScanUser user, IMailboxSyncSession syncSession
			, MapiFolderInfo folder, Range messageRange)
		{
			MailMessageFilter messageFilter;

			//obtain list of message to import based on date filter
			messageFilter = new MailMessageFilter(
				messageRange
				, Config.MinimumMessageSize
				, Config.MaximumMessageSize
				, this.Config.SearchOnlyMailWithAttachments
				, this.Config.SearchOnlyStandardMessageClass);
			

			foreach (IMailMessage message in syncSession.GetMessages(
				MapFolderInfo(folder), messageFilter))
			{
				yield return CreateMailScanItem(
					user, message, folder.ContainsSentItems, folder.FolderPath);
			}

			if (!Config.SearchModifiedTime)
				yield break;

			// Because the method is evaluated lazily, this window is computed only after the
			// caller has consumed the first pass, so it ends at that moment rather than when the
			// method was called.
			Range modtimeMessageRange = new Range(DateTime.UtcNow - Config.ModifiedInterval, DateTime.UtcNow);
			messageFilter = new MailMessageFilter(
				modtimeMessageRange
				, Config.MinimumMessageSize
				, Config.MaximumMessageSize
				, this.Config.SearchOnlyMailWithAttachments
				, this.Config.SearchOnlyStandardMessageClass);
			

			foreach (IMailMessage message in syncSession.GetModifiedMessages(
				MapFolderInfo(folder), messageFilter, Config.ModifiedTime))
			{
				yield return CreateMailScanItem(
					user, message, folder.ContainsSentItems, folder.FolderPath);
			}
		}
		#endregion
		#region MapiMailScanSession Helpers

		private static Folder MapFolderInfo(MapiFolderInfo folderInfo) 
		{
			return Folder.CreateUniqueIdFolder(folderInfo.EntryId);
		}

		private MailScanItem CreateMailScanItem(
			MailScanUser user
			, IMailMessage message
			, bool fromSentItems
			, string folder) 
		{
			ReplicationPrincipal senderPrincipal;
			ICollection<ReplicationPrincipal> recipientPrincipals;

			// The scanned user becomes the sender for sent-items folders and the only recipient
			// otherwise, so the item records which side of the message the mailbox owner was on.
			ReplicationPrincipal principal = new ReplicationPrincipal(
				user.SystemId, user.UserId, null, null, fromSentItems);

			if (fromSentItems) 
			{
				senderPrincipal = principal;
				recipientPrincipals = new ReplicationPrincipal[] { };
			} 
			else 
			{
				senderPrincipal = null;
				recipientPrincipals = new ReplicationPrincipal[] { principal };
			}
			return new MailScanItem(
				message, this, senderPrincipal, recipientPrincipals, folder);
		}

		#endregion
	}
}

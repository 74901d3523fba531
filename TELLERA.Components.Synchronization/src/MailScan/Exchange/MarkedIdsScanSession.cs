/*
 * Supplies the scan with one StubbedMessageItem for each stubbed storage identity that the sync
 * session's MAPI mailbox service reports for a folder. The base session calls GetAllMessages for
 * each user and folder. The message date range it passes is not used here, so every stubbed
 * identity in the folder is returned.
 */
using TELLERA.Components.Synchronization.Mailbox;
using System;
using System.Collections.Generic;

using TELLERA.Components.Synchronization;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
  public class MarkedIdsScanSession : StubbedMailScanSession<StubbedMessageItem>
  {
    public MarkedIdsScanSession(ProviderDesc providerDesc, MapiMailScanSessionConfig config, IProviderManager manager)
      : base(providerDesc, config, manager)
    {}

    protected override IEnumerable<StubbedMessageItem> GetAllMessages(MailScanUser user, TELLERA.Components.Synchronization.Mailbox.IMailboxSyncSession syncSession, MapiFolderInfo folderInfo, Range<DateTime> messageRange)
    {
      return GetStubbedMessageIds(user, syncSession, folderInfo);
    }

    /// <summary>
    /// This is an iterator, so the service lookup and the identity query run only when the caller
    /// starts enumerating. Each identity is turned into an item as it is read, with its P and ID
    /// values passed on unchanged.
    /// </summary>
    static IEnumerable<StubbedMessageItem> GetStubbedMessageIds(MailScanUser user, TELLERA.Components.Synchronization.Mailbox.IMailboxSyncSession syncSession, MapiFolderInfo folderInfo)
    {
      IMapiMailboxService mailboxService = syncSession.GetService(typeof(IMapiMailboxService)) as IMapiMailboxService;

      foreach (TelleraMessageIdentity id in mailboxService.GetStubbedStorageIds(folderInfo))
      {
        yield return new StubbedMessageItem(user, id.P, id.ID);
      }
    }
  }
}

/*
 * Lets the scan walk the messages that the sync session's MAPI mailbox service reports as stubbed
 * in a folder, typed as StubbableMessageItem. The base session calls GetAllMessages for a user and
 * folder. The date range is ignored, so the result depends only on the user and the folder.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
  public class StubbedMessagesScanSession : StubbedMailScanSession<StubbableMessageItem>
  {
    public StubbedMessagesScanSession(ProviderDesc providerDesc, MapiMailScanSessionConfig config, IProviderManager manager)
      : base(providerDesc, config, manager)
    {}


    protected override IEnumerable<StubbableMessageItem> GetAllMessages(MailScanUser user, TELLERA.Components.Synchronization.Mailbox.IMailboxSyncSession syncSession, TELLERA.Components.Synchronization.Mailbox.MapiFolderInfo folderInfo, Range<DateTime> messageRange)
    {
      return GetStubbedMessages(user, syncSession, folderInfo);
    }



    /// <summary>
    /// Unlike the iterator in MarkedIdsScanSession, this method looks up the service as soon as it
    /// is called. It returns the service's sequence directly instead of building one item per
    /// identity, so the service receives the user itself.
    /// </summary>
    static IEnumerable<StubbableMessageItem> GetStubbedMessages(MailScanUser user, TELLERA.Components.Synchronization.Mailbox.IMailboxSyncSession syncSession, TELLERA.Components.Synchronization.Mailbox.MapiFolderInfo folderInfo)
    {
      TELLERA.Components.Synchronization.Mailbox.IMapiMailboxService mailboxService =
        syncSession.GetService(typeof(TELLERA.Components.Synchronization.Mailbox.IMapiMailboxService)) as TELLERA.Components.Synchronization.Mailbox.IMapiMailboxService;

      return mailboxService.GetStubbedMessages(user, folderInfo);
    }
  }
}

/*
 * Base for MAPI scan sessions over stubbed message items that restart folder tracking on each
 * enumeration and report no modified messages. GetModifiedMessages is an iterator that yields
 * nothing, whatever its arguments.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Utils;
using JetBrains.Annotations;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
    [UsedImplicitly(ImplicitUseTargetFlags.Itself)]
    public abstract class StubbedMailScanSession<T> : MapiScanSession<T> where T : StubbedMessageItem
    {
        protected StubbedMailScanSession([NotNull] ProviderDesc providerDesc, MapiMailScanSessionConfig config, IProviderManager manager) : base(providerDesc, config, manager) { }

        public override IEnumerable<T> GetItems()
        {
            // Runs as soon as GetItems is called, because this method is not itself an iterator,
            // and before the base sequence is handed back.
            SessionState.ProcessedFolders.Clear();
            return base.GetItems();
        }

        protected override IEnumerable<T> GetModifiedMessages(MailScanUser user, IMailboxSyncSession syncSession, MapiFolderInfo folderInfo, Range<DateTime> messageRange, DateTime modifiedSince)
        {
            yield break;
        }
    }
}

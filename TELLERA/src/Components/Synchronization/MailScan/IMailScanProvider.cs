/*
 * Declares a mail scan provider whose session config is an untyped object of SessionConfigType.
 * That object, made by CreateSessionConfig or an editor, starts one of three scans, each yielding
 * sessions of a different item type.
 */
namespace TELLERA.Components.Synchronization.MailScan
{
    using System;

    /// <summary>
    /// Contract for providers that scan mailboxes for messages.
    /// </summary>
    public interface IMailScanProvider : ISyncProvider
    {
        Type SessionConfigType { get; }
        object CreateSessionConfig();
        MailScanSessionConfigEditor CreateSessionConfigEditor(IProviderManager providerManager, MailScanSessionConfigEditorMode mode, object config);
        IMailScanSession<MailScanItem> StartMailScan(object config);
        IMailScanSession<StubbedMessageItem> StartMarkedStubbedIdScan(object config);
        IMailScanSession<StubbableMessageItem> StartStubbedMessageScan(object config);
    }
}

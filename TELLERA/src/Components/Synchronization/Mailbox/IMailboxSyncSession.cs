/*
 * Declares the session IMailboxSyncProvider.ConnectToMailbox returns for a user. It counts and
 * lists contacts, calendar entries from a base date and personal distribution lists, reads folder
 * messages through a filter, imports a message into a folder and creates folders by path.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using TELLERA;
    using TELLERA.Components.Synchronization;
    using TELLERA.Utils.Collections;
    using TELLERA.Utils.UI;

    /// <summary>
    /// Being IDisposable, a session should be disposed after use; as IServiceProvider it can also
    /// return further services by type.
    /// </summary>
    public interface IMailboxSyncSession : IServiceProvider, IDisposable
    {
        int GetCountOfContacts();
        IList GetAllContacts();
        IList GetModifiedContacts(DateTime modifiedSince);
        int GetCountOfCalendarEntries(DateTime baseDate);
        IList GetAllCalendarEntries(DateTime baseDate);
        IList GetModifiedCalendarEntries(DateTime baseDate, DateTime modifiedSince);
        IList GetAllPersonalDistributionLists();
        int GetCountOfPersonalDistributionLists();
        IEnumerable<IMailMessage> GetMessages(Folder sourceFolder, MailMessageFilter filter);
        IEnumerable<IMailMessage> GetModifiedMessages(Folder sourceFolder, MailMessageFilter filter, DateTime modifiedSince);
        void ImportMessage(Folder destFolder, IMailMessage message, bool recoveringMessage);
        void CreateFolder(string path);
    }
}

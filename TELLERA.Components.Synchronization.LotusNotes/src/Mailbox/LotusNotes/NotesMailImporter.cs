/*
 * Imports a single mail message into a Lotus Notes mail database through the LotusNotesWrapper
 * types. InsertMail validates its arguments, asks GetTrashSettings which folder the message should
 * behave as and whether it belongs in trash, and gets the message's MIME text as lines from
 * GetMIMEContent. It then builds, flags and saves a NotesMessage in a fixed order. Any failure is
 * logged and rethrown, and the note is closed whenever it was created.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using TELLERA.Components.Mail;
using TELLERA.Components.Synchronization.Directory;
using log4net;
using LotusNotesWrapper;

#endregion

namespace TELLERA.Components.Synchronization.Mailbox.LotusNotes
{
	public class NotesMailImporter
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(NotesMailImporter));

		/// <summary>
		/// Matched case-insensitively as a line prefix by GetMIMEContent, which drops the first
		/// such line for drafts.
		/// </summary>
		private const string dateHeader = "Date:";

		/// <summary>
		/// Insert mail into a user's mail database.
		/// </summary>
        public static void InsertMail(NotesDatabase notesDB, TELLERA.Components.Synchronization.Directory.UserAccount user, IMailMessage msg, Folder destFolder)
		{
            if (notesDB == null)
            {
                throw new ArgumentNullException("notesDB", "The Notes database is null");
            }

            // A null user stops at this check. Both user checks reject only empty strings.
            if (user == null || user.MailboxLocation.Length == 0)
            {
                throw new ArgumentNullException("user.mailboxLocation", "The Notes mail server is null");
            }

            if (user == null || user.MailboxID.Length == 0)
            {
                throw new ArgumentNullException("user.mailboxID", "The Notes mail file is null");
            }

            if (msg == null)
            {
                throw new ArgumentNullException("msg", "The mail message is null");
            }

			NotesMessage nMsg = null;

			try
			{
                bool isDeleted;
                FolderType actingFolderType;

                // The user's first address stands for the user when working out whether a trashed
                // message was sent or received.
                GetTrashSettings(destFolder, msg, user.EmailAddresses[0], out isDeleted, out actingFolderType);

                // A Drafts acting type makes GetMIMEContent leave out the Date header line.
                string[] content = GetMIMEContent(msg, actingFolderType);
                nMsg = new NotesMessage(notesDB);
                nMsg.CreateMIMEMsg(content);

                // Set DeliveredDate property for Inbox messages, otherwise the messages
                // will show up in alphabetical order by subject
                if (actingFolderType == FolderType.Inbox)
                {
                    nMsg.SetDeliveredDate(msg.TimeReceived.ToLocalTime());
                }

                // Set the following properties before the message is persisted:
                // sender's name
                string senderName = msg.FromUserName;
                if (!string.IsNullOrEmpty(senderName))
                {
                    nMsg.SetProperties(msg.FromUserName);
                }
                // This first save persists the note before the read mark, the folder placement and
                // the calendar flag are applied.
                nMsg.SaveMessage();

                // Mark messages that are read
                if (msg.IsRead)
                {
                    nMsg.MarkAsRead();
                }

                if (actingFolderType == FolderType.Inbox)
                {
                    nMsg.PutInInbox();
                    nMsg.SaveMessage();
                }
                
                // Put deleted messages in trash
                if (isDeleted)
                {
                    // A trashed received message acts as Inbox, so it is placed in the inbox above
                    // and then moved to trash here.
                    nMsg.PutInTrash();
                }

                // Mark messages as calendar entries
                if (MimeUtility.FindAppointmentPart(msg.RootPart) != null)
                {
                    nMsg.MarkAsCalendarEntry();
                }
                
                // This save persists the read, trash and calendar changes made after the earlier
                // saves.
                nMsg.SaveMessage();
			}
			catch(Exception e)
			{
				log.Error("Error importing mail into Lotus Noters", e);
				throw;
			}
			finally
			{
				if(nMsg != null)
					nMsg.CloseNote();
			}
		}

        /// <summary>
        /// For a Trash destination, this picks the folder the message most likely came from. A
        /// TimeReceived of DateTime.MinValue gives Drafts. A message from the primary address that
        /// is not also addressed to it gives SentItems. Anything else gives Inbox. For any other
        /// destination, the acting type is the folder's own and isDeleted is false.
        /// </summary>
        private static void GetTrashSettings(Folder destFolder, IMailMessage msg, string primaryEmail, out bool isDeleted, out FolderType actingFolderType)
        {
            actingFolderType = destFolder.ActingFolderType;
            isDeleted = destFolder.ActingFolderType == FolderType.Trash;

            if (isDeleted)
            {
                if (msg.TimeReceived == DateTime.MinValue)
                {
                    actingFolderType = FolderType.Drafts;
                }
                else if (msg.From.SMTPAddress == primaryEmail && !IsRecipient(primaryEmail, msg))
                {
                    actingFolderType = FolderType.SentItems;
                }
                else
                {
                    actingFolderType = FolderType.Inbox;
                }
            }
        }

        /// <summary>
        /// Compares addresses exactly and case-sensitively across To, CC and BCC, and returns on
        /// the first match.
        /// </summary>
        private static bool IsRecipient(string email, IMailMessage msg)
        {
            foreach (Address address in msg.To)
            {
                if (address.SMTPAddress == email)
                {
                    return true;
                }
            }

            foreach (Address address in msg.CC)
            {
                if (address.SMTPAddress == email)
                {
                    return true;
                }
            }

            foreach (Address address in msg.BCC)
            {
                if (address.SMTPAddress == email)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the message's MIME form to memory and reads it back as UTF-8 lines without line
        /// terminators. For drafts, only the first line starting with "Date:" is skipped, and any
        /// later ones are kept.
        /// </summary>
        private static string[] GetMIMEContent(IMailMessage msg, FolderType actingFolderType)
        {
            List<string> content = new List<string>();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                msg.WriteMimeMessage(memoryStream);
                // Rewinds the stream so the reader starts at the beginning rather than at the end
                // of the written data.
                memoryStream.Position = 0;

                using (StreamReader sr = new StreamReader(memoryStream, Encoding.UTF8))
                {
                    bool skipDateHeader = actingFolderType == FolderType.Drafts;
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        if (skipDateHeader && line.StartsWith(dateHeader, StringComparison.OrdinalIgnoreCase))
                        {
                            skipDateHeader = false;
                        }
                        else
                        {
                            content.Add(line);
                        }
                    }
                }
            }

            return content.ToArray();
        }
    }
}

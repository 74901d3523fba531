using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.LotusNotes;
using TELLERA.Components.Synchronization.Mailbox;
using Xunit;

namespace Backend.Tests.NotesProviders
{
    /// <summary>The Notes providers as the core's ProviderManager loads them from bin/Providers, over Notes databases in NOTES_DATA.</summary>
    public class NotesProviderTests
    {
        private static string s_data;

        private static void Note(string database, int id, params string[] items)
        {
            string folder = Path.Combine(s_data, database, "notes");
            Directory.CreateDirectory(folder);
            new XElement("Note", new XAttribute("id", id), new XAttribute("modified", "2020-03-0" + id + "T10:00:00"),
                Enumerable.Range(0, items.Length / 2).Select(i => new XElement("Item", new XAttribute("name", items[2 * i]), items[2 * i + 1])))
                .Save(Path.Combine(folder, id + ".xml"));
        }

        /// <summary>The Domino Directory of CN=Mail01/O=Acme and a manager whose Notes.Directory provider reads it.</summary>
        private static ProviderManager AddressBook()
        {
            s_data = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("NOTES_DATA", s_data);
            string names = "CN=Mail01/O=Acme/names.nsf";
            Note(names, 1, "Form", "Person", "FullName", "CN=John Smith/O=Acme", "FullName", "John Smith", "FullName", "jsmith", "LastName", "Smith",
                "InternetAddress", "John.Smith@acme.com", "MailSystem", "1", "MailServer", "CN=Mail01/O=Acme", "MailFile", @"mail\jsmith.nsf");
            Note(names, 2, "Form", "Person", "FullName", "CN=Ann Lee/O=Acme", "LastName", "Lee", "InternetAddress", "ann@acme.com",
                "MailSystem", "1", "MailServer", "CN=Mail02/O=Acme", "MailFile", @"mail\alee.nsf");
            Note(names, 3, "Form", "Person", "FullName", "CN=Bob Ray/O=Acme", "LastName", "Ray", "MailSystem", "100");
            Note(names, 4, "Form", "Group", "ListName", "Sales", "InternetAddress", "sales@acme.com",
                "Members", "CN=John Smith/O=Acme", "Members", "partner@example.com", "Members", "Managers");
            Note(names, 5, "Form", "Group", "ListName", "Managers", "Members", "CN=Ann Lee/O=Acme");
            Note(names, 6, "Form", "Server", "ServerName", "CN=Mail01/O=Acme", "Domain", "Acme", "ServerBuildNumber", "Release 8.5.3");

            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var manager = new ProviderManager();
            var config = (NotesProviderConfig)manager.CreateProviderConfig("Notes.Directory");
            config.DominoServer = "CN=Mail01/O=Acme";
            config.Password = "secret";
            manager.SaveProviderConfig("Notes.Directory", config);
            return manager;
        }

        private static UserAccount John(ProviderManager manager)
        {
            using (var directory = (IDirectorySyncProvider)manager.GetProvider("Notes.Directory"))
                return directory.GetUserAccountEnumerable(null).Cast<UserAccount>().First(u => u.DisplayName == "John Smith");
        }

        [Fact]
        public void TheDirectoryProviderReadsMailUsersGroupsAndServersFromTheAddressBook()
        {
            ProviderManager manager = AddressBook();
            using (var directory = (IDirectorySyncProvider)manager.GetProvider("Notes.Directory"))
            {
                TopologyData topology = directory.GetTopology();
                Server server = (Server)((Site)topology.adminGroups.Cast<Site>().Single()).servers.Cast<Server>().Single();
                Assert.Equal("Mail01/Acme", server.displayName);

                Assert.Equal(new[] { "Ann Lee", "John Smith" }, directory.GetUserAccountEnumerable(null).Cast<UserAccount>().Select(u => u.DisplayName).OrderBy(n => n));
                UserAccount john = directory.GetUserAccountsByServer(server, null).Cast<UserAccount>().Single();
                Assert.Equal(new[] { "john.smith@acme.com", "jsmith@acme.com" }, john.EmailAddresses);
                Assert.Equal(@"mail\jsmith.nsf", john.MailboxID);
                Assert.Equal(((Store)server.stores[0]).internalName, john.HomeStoreDistinguishedName);

                List<DistributionList> groups = directory.GetDistributionLists(topology).Cast<DistributionList>().ToList();
                DistributionList sales = groups.Single(g => g.DisplayName == "Sales");
                DistributionList managers = groups.Single(g => g.DisplayName == "Managers");
                Assert.Equal(new[] { DListDataType.USER, DListDataType.UNKNOWN, DListDataType.GROUP }.OrderBy(t => t),
                    sales.Members.Select(m => m.MemberType).OrderBy(t => t));
                Assert.Contains(sales.Members, m => m.MemberType == DListDataType.USER && m.DistinguishedName == john.SystemID);
                Assert.Contains(sales.Members, m => m.MemberType == DListDataType.GROUP && m.DistinguishedName == managers.DistinguishedName);
                Assert.Equal("ann@acme.com", managers.Members.Single().EmailAddress);
            }
        }

        [Fact]
        public void TheMailboxProviderImportsMailIntoTheUsersMailFile()
        {
            ProviderManager manager = AddressBook();
            string mailFile = Path.Combine(s_data, "CN=Mail01/O=Acme/mail/jsmith.nsf");
            Directory.CreateDirectory(mailFile);
            manager.SaveProviderConfig("Notes.Mailbox", manager.CreateProviderConfig("Notes.Mailbox"));
            UserAccount john = John(manager);

            using (var mailbox = (IMailboxSyncProvider)manager.GetProvider("Notes.Mailbox"))
            using (IMailboxSyncSession session = mailbox.ConnectToMailbox(john))
            {
                session.ImportMessage(Folder.Inbox, new MimeMessage("Quarterly report", true), true);
                session.ImportMessage(Folder.Trash, new MimeMessage("Old news", false), true);
            }

            XElement inbox = XElement.Load(Path.Combine(mailFile, "notes", "1.xml"));
            Func<XElement, string, string> item = (note, name) => note.Elements("Item").First(i => (string)i.Attribute("name") == name).Value;
            Assert.Equal("Quarterly report", item(inbox, "Subject"));
            Assert.Equal("Ann Lee", item(inbox, "From"));
            // A deleted mail received from someone else is placed as inbox mail, then moved to the trash.
            Assert.Equal(new[] { "1", "2" }, File.ReadAllLines(Path.Combine(mailFile, "folders", "($Inbox).txt")));
            Assert.Equal("1", File.ReadAllText(Path.Combine(mailFile, "read", "CN=John Smith/O=Acme.txt")).Trim());
            Assert.Equal("Old news", item(XElement.Load(Path.Combine(mailFile, "trash", "2.xml")), "Subject"));

            manager.DeleteProviderConfig("Notes.Directory");
            Assert.Null(manager.GetProvider("Notes.Mailbox"));
        }

        [Fact]
        public void TheMailboxProviderReadsTheContactsOfTheUsersMailFile()
        {
            ProviderManager manager = AddressBook();
            string mailFile = "CN=Mail01/O=Acme/mail/jsmith.nsf";
            Note(mailFile, 1, "Form", "Person", "FullName", "Carl Berg", "MailAddress", "carl@example.com", "CompanyName", "Berg AB");
            Note(mailFile, 2, "Form", "Person", "FullName", "Dora Nyx", "PersPager", "555-0101", "HomeEmail", "dora@example.com");
            Note(mailFile, 3, "Form", "Memo", "Subject", "not a contact");
            manager.SaveProviderConfig("Notes.Mailbox", manager.CreateProviderConfig("Notes.Mailbox"));
            UserAccount john = John(manager);

            using (var mailbox = (IMailboxSyncProvider)manager.GetProvider("Notes.Mailbox"))
            using (IMailboxSyncSession session = mailbox.ConnectToMailbox(john))
            {
                Assert.Equal(2, session.GetCountOfContacts());
                List<ContactAccount> contacts = session.GetAllContacts().Cast<ContactAccount>().ToList();
                Assert.Equal(new[] { "Carl Berg", "Dora Nyx" }, contacts.Select(c => c.name));
                Assert.Equal("555-0101", contacts[1].cellPhone);
                Assert.Equal(new[] { "dora@example.com" }, contacts[1].emailAddresses);
                Assert.Equal(new[] { "Dora Nyx" }, session.GetModifiedContacts(new DateTime(2020, 3, 1, 12, 0, 0)).Cast<ContactAccount>().Select(c => c.name));

                // A new user's mail file may lack the contacts view: no contacts, modified or not.
                File.WriteAllText(Path.Combine(s_data, mailFile, "views.txt"), "");
                Assert.Equal(0, session.GetCountOfContacts());
                Assert.Empty(session.GetModifiedContacts(new DateTime(2020, 3, 1, 12, 0, 0)));
            }
        }

        /// <summary>A mail from Ann to John, as the recovery hands it over.</summary>
        private class MimeMessage : IMailMessage, IMailMessagePart
        {
            private readonly string m_subject;

            public MimeMessage(string subject, bool isRead)
            {
                m_subject = subject;
                IsRead = isRead;
            }

            public IList To { get { return new ArrayList { new Address("John Smith", "john.smith@acme.com") }; } }
            public IList CC { get { return new ArrayList(); } }
            public IList BCC { get { return new ArrayList(); } }
            public Address From { get { return new Address("Ann Lee", "ann@acme.com"); } }
            public string FromUserName { get { return "Ann Lee"; } }
            public Address Sender { get { return From; } }
            public Address ReplyTo { get { return From; } }
            public Importance Importance { get { return default(Importance); } }
            public Sensitivity Sensitivity { get { return default(Sensitivity); } }
            public string Subject { get { return m_subject; } }
            public string BodyText { get { return "See attached."; } }
            public string HTMLBodyText { get { return null; } }
            public string BodyCharset { get { return "utf-8"; } }
            public DateTime TimeSent { get { return new DateTime(2020, 3, 1, 9, 0, 0, DateTimeKind.Utc); } }
            public DateTime TimeReceived { get { return TimeSent; } }
            public string AllHeaders { get { return null; } }
            public bool IsRead { get; private set; }
            public bool IsRepliedTo { get { return false; } }
            public bool IsFlagged { get { return false; } }
            public bool IsForwarded { get { return false; } }
            public bool IsSMIMEMessage { get { return false; } }
            public IMailMessagePart RootPart { get { return this; } }
            public IEnumerable<IAttachment> Attachments { get { return new IAttachment[0]; } }
            public string UniqueID { get { return m_subject; } }
            public string SMTPID { get { return null; } }
            public string MimeType { get { return "text/plain"; } }
            public IList MessageParts { get { return new ArrayList(); } }
            public string FileName { get { return null; } }
            public string ContentId { get { return null; } }

            public void WriteMimeMessage(Stream stream)
            {
                byte[] mime = Encoding.UTF8.GetBytes("From: Ann Lee <ann@acme.com>\r\nTo: john.smith@acme.com\r\nSubject: " + m_subject +
                    "\r\nDate: Sun, 1 Mar 2020 09:00:00 +0000\r\nContent-Type: text/plain\r\n\r\n" + BodyText + "\r\n");
                stream.Write(mime, 0, mime.Length);
            }

            public Stream GetContentStream() { return new MemoryStream(Encoding.UTF8.GetBytes(BodyText)); }
            public MessageHashCriteria CalculateHash() { return null; }
            public void AddKeysToHash(MessageHashCriteria hash) { }
            public object GetService(Type serviceType) { return null; }
            public void Dispose() { }
        }
    }
}

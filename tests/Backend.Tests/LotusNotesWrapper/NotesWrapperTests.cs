using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LotusNotesWrapper;
using Xunit;

namespace Backend.Tests.LotusNotesWrapper
{
    public class NotesWrapperTests
    {
        private static string MailFile()
        {
            string data = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("NOTES_DATA", data);
            string mailFile = Path.Combine(data, "mail01", "mail", "jdoe.nsf");
            Directory.CreateDirectory(mailFile);
            return mailFile;
        }

        private static NotesDatabase Open()
        {
            var db = new NotesDatabase();
            db.LoadDatabase("mail01", "secret", @"mail\jdoe.nsf", "John Doe");
            return db;
        }

        private static string Item(string noteFile, string name)
        {
            return XElement.Load(noteFile).Elements("Item").Where(i => (string)i.Attribute("name") == name).Select(i => i.Value).Single();
        }

        [Fact]
        public void AnImportedMailIsSavedReadAndInTheInbox()
        {
            string mailFile = MailFile();
            NotesApp.LoadNotes();
            using (NotesDatabase db = Open())
            using (var msg = new NotesMessage(db))
            {
                msg.CreateMIMEMsg(new[] { "From: ann@example.com", "Subject: Quarterly report", "", "See attached." });
                msg.SetDeliveredDate(new DateTime(2020, 3, 1, 10, 0, 0));
                msg.SetProperties("Ann Smith");
                msg.SaveMessage();
                msg.MarkAsRead();
                msg.PutInInbox();
                msg.SaveMessage();
                msg.CloseNote();
            }
            NotesApp.UnloadNotes();

            string note = Path.Combine(mailFile, "notes", "1.xml");
            Assert.Equal("Quarterly report", Item(note, "Subject"));
            Assert.Equal("Ann Smith", Item(note, "From"));
            Assert.Equal("2020-03-01 10:00:00", Item(note, "DeliveredDate"));
            Assert.Contains("See attached.", Item(note, "Body"));
            Assert.Equal("1", File.ReadAllText(Path.Combine(mailFile, "folders", "($Inbox).txt")).Trim());
            Assert.Equal("1", File.ReadAllText(Path.Combine(mailFile, "read", "John Doe.txt")).Trim());
        }

        [Fact]
        public void ADeletedMailGoesToTheTrashAndStaysThereWhenSavedAgain()
        {
            string mailFile = MailFile();
            NotesApp.LoadNotes();
            using (NotesDatabase db = Open())
            using (var msg = new NotesMessage(db))
            {
                msg.CreateMIMEMsg(new[] { "Subject: old news", "", "gone" });
                msg.SaveMessage();
                msg.PutInTrash();
                msg.MarkAsCalendarEntry();
                msg.SaveMessage();
            }
            NotesApp.UnloadNotes();

            Assert.False(File.Exists(Path.Combine(mailFile, "notes", "1.xml")));
            Assert.Equal("Appointment", Item(Path.Combine(mailFile, "trash", "1.xml"), "Form"));
        }

        [Fact]
        public void NotesStaysLoadedUntilEveryLoadIsMatchedByAnUnload()
        {
            MailFile();
            NotesApp.LoadNotes();
            NotesApp.LoadNotes();
            NotesApp.UnloadNotes();
            Open().Dispose();

            NotesApp.UnloadNotes();
            Assert.Throws<ApplicationException>(() => Open());
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExchangeStandIn;
using log4net;
using MapiWrapper;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using TELLERA.EWS;
using TELLERA.EWS.Synchronization;
using TELLERA.EWS.Synchronization.CalendarSync;
using Xunit;
using MailboxFolder = TELLERA.Components.Synchronization.Mailbox.Folder;
using Importance = TELLERA.Components.Synchronization.Importance;
using Sensitivity = TELLERA.Components.Synchronization.Sensitivity;

namespace Backend.Tests.Exchange
{
    /// <summary>
    /// Calendar of the Exchange project over the mailbox store: a meeting request (iCalendar) is
    /// imported into the calendar, and the appointment is read back as the calendar sync sends it.
    /// </summary>
    public class CalendarTests
    {
        // A weekly series on Mondays in Central European time, one Monday deleted (EXDATE) and one moved.
        internal const string Meeting =
            "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nVERSION:2.0\r\n" +
            "BEGIN:VTIMEZONE\r\nTZID:W. Europe Standard Time\r\n" +
            "BEGIN:STANDARD\r\nDTSTART:16010101T030000\r\nTZOFFSETFROM:+0200\r\nTZOFFSETTO:+0100\r\nRRULE:FREQ=YEARLY;INTERVAL=1;BYDAY=-1SU;BYMONTH=10\r\nEND:STANDARD\r\n" +
            "BEGIN:DAYLIGHT\r\nDTSTART:16010101T020000\r\nTZOFFSETFROM:+0100\r\nTZOFFSETTO:+0200\r\nRRULE:FREQ=YEARLY;INTERVAL=1;BYDAY=-1SU;BYMONTH=3\r\nEND:DAYLIGHT\r\n" +
            "END:VTIMEZONE\r\n" +
            "BEGIN:VEVENT\r\nUID:040000008200E00074C5B7101A82E00800000000A0B1\r\nSUMMARY:Team sync\r\nLOCATION:Room 1\r\n" +
            "ORGANIZER;CN=Bob:mailto:bob@contoso.local\r\nATTENDEE;CN=Ann;RSVP=TRUE:mailto:ann@contoso.local\r\n" +
            "DTSTART;TZID=W. Europe Standard Time:20270104T100000\r\nDTEND;TZID=W. Europe Standard Time:20270104T110000\r\n" +
            "RRULE:FREQ=WEEKLY;COUNT=10;INTERVAL=1;BYDAY=MO;WKST=MO\r\nEXDATE;TZID=W. Europe Standard Time:20270111T100000\r\n" +
            "SEQUENCE:0\r\nDTSTAMP:20261201T090000Z\r\nBEGIN:VALARM\r\nTRIGGER:-PT15M\r\nACTION:DISPLAY\r\nEND:VALARM\r\nEND:VEVENT\r\n" +
            "BEGIN:VEVENT\r\nUID:040000008200E00074C5B7101A82E00800000000A0B1\r\nRECURRENCE-ID;TZID=W. Europe Standard Time:20270118T100000\r\n" +
            "SUMMARY:Team sync (moved)\r\nLOCATION:Room 2\r\n" +
            "DTSTART;TZID=W. Europe Standard Time:20270119T100000\r\nDTEND;TZID=W. Europe Standard Time:20270119T110000\r\nEND:VEVENT\r\n" +
            "END:VCALENDAR\r\n";

        /// <summary>Restores the meeting request into Ann's calendar through the EWS message importer.</summary>
        private static FolderHelper ImportMeeting(string meeting = Meeting)
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            // Windows' own time zone of the meeting, where the importer looks it up.
            using (var zone = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones\W. Europe Standard Time"))
            {
                zone.SetValue("Display", "(GMT+01:00) Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna");
                var tzi = new BinaryWriter(new MemoryStream());
                foreach (int bias in new[] { -60, 0, -60 }) tzi.Write(bias);
                foreach (short part in new short[] { 0, 10, 0, 5, 3, 0, 0, 0, 0, 3, 0, 5, 2, 0, 0, 0 }) tzi.Write(part);
                zone.SetValue("TZI", ((MemoryStream)tzi.BaseStream).ToArray(), RegistryValueKind.Binary);
            }
            MailStore.OpenMailbox("ann@contoso.local");
            ExchangeService service = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("ann@contoso.local", null);
            var folderHelper = new FolderHelper(service, "ann@contoso.local");
            var calendar = MailFolder.GetMailFolder(MailboxFolder.CreateUserDefinedFolder("Calendar", FolderType.UserDefined), folderHelper);
            using (var importer = new EWSMessageImporter(calendar, new UserAccount { MailboxID = "ann", DisplayName = "Ann" }, folderHelper))
                importer.ImportMessage(new RestoredMeeting { Text = meeting }, true);

            return folderHelper;
        }

        [Fact]
        public void MeetingRequestImportedIntoTheCalendarIsReadBackAsARecurringCalendarEntry()
        {
            var folderHelper = ImportMeeting();
            Microsoft.Exchange.WebServices.Data.CalendarFolder calendarFolder = folderHelper.GetCalendarFolder();
            Appointment appointment = calendarFolder.FindAppointments(new CalendarView(new DateTime(2027, 1, 1), new DateTime(2027, 2, 1))).Single();
            CalendarEntry entry = AppointmentConverter.ConvertAppointment(appointment, new DateTime(2026, 12, 1), calendarFolder);

            Assert.Equal("Team sync", entry.Subject);
            Assert.Equal("Room 1", entry.Location);
            Assert.Equal(new DateTime(2027, 1, 4, 9, 0, 0), entry.StartTime);
            Assert.Equal(new DateTime(2027, 1, 4, 10, 0, 0), entry.EndTime);
            Assert.Equal(15, entry.ReminderMinutesBeforeStart);
            Assert.False(string.IsNullOrEmpty(entry.EntryID));
            Assert.True(entry.IsRecurringEvent);
            Assert.Equal(RecurrenceType.Weekly, entry.RecurrencePattern.RecurrenceType);
            Assert.Equal(1, entry.RecurrencePattern.Interval);
            Assert.Equal(0x02, entry.RecurrencePattern.DayOfWeekMask);
            // The deleted Monday and the moved one leave the series; the moved one was not stored as its own item.
            Assert.Equal(new[] { new DateTime(2027, 1, 11), new DateTime(2027, 1, 18) },
                entry.RecurrencePattern.Exceptions.Cast<RecurrenceException>().Select(e => e.ExceptionTime.Date));
        }

        [Fact]
        public void WeeklySeriesWithoutWeekdaysThatStartsOnASundayIsImported()
        {
            // The series' end by count is found a week at a time, not searched for forever.
            string sundays = Meeting.Replace("BYDAY=MO;", "").Replace("20270104T", "20270103T");
            var import = System.Threading.Tasks.Task.Run(() => ImportMeeting(sundays));
            Assert.True(import.Wait(TimeSpan.FromMinutes(1)), "the import still runs");
            Assert.Single(import.Result.GetCalendarFolder().FindItems(new ItemView(10)));
        }

        [Fact]
        public void MonthlySeriesOnTheLastDayOfTheMonthIsImportedAsASeries()
        {
            string lastDays = Meeting.Replace("FREQ=WEEKLY;COUNT=10;INTERVAL=1;BYDAY=MO;WKST=MO", "FREQ=MONTHLY;COUNT=3;BYMONTHDAY=-1").Replace("20270104T", "20270131T");
            Microsoft.Exchange.WebServices.Data.CalendarFolder calendarFolder = ImportMeeting(lastDays).GetCalendarFolder();
            Appointment appointment = calendarFolder.FindAppointments(new CalendarView(new DateTime(2027, 1, 1), new DateTime(2027, 2, 1))).Single();
            CalendarEntry entry = AppointmentConverter.ConvertAppointment(appointment, new DateTime(2026, 12, 1), calendarFolder);

            Assert.True(entry.IsRecurringEvent);
            Assert.Equal(RecurrenceType.MonthlyFixed, entry.RecurrencePattern.RecurrenceType);
            Assert.Equal(31, entry.RecurrencePattern.DayOfMonth);
        }

        [Fact]
        public void MonthlySeriesOnTheLastFridayGivesTheSameDaysEachTimeTheyAreAskedFor()
        {
            string lastFridays = Meeting.Replace("FREQ=WEEKLY;COUNT=10;INTERVAL=1;BYDAY=MO;WKST=MO", "FREQ=MONTHLY;COUNT=3;BYDAY=-1FR").Replace("20270104T", "20270129T");
            Microsoft.Exchange.WebServices.Data.CalendarFolder calendarFolder = ImportMeeting(lastFridays).GetCalendarFolder();
            Appointment appointment = calendarFolder.FindAppointments(new CalendarView(new DateTime(2027, 1, 1), new DateTime(2027, 2, 1))).Single();
            RecurrencePattern pattern = AppointmentConverter.ConvertAppointment(appointment, new DateTime(2026, 12, 1), calendarFolder).RecurrencePattern;

            Assert.Equal(RecurrenceType.MonthlyDayOfWeek, pattern.RecurrenceType);
            // The calendar sync's days of the last (5th) Friday: Friday's bit, 32, plus 1000.
            Assert.Equal("1032", pattern.GetRecurranceDays());
            Assert.Equal("1032", pattern.GetRecurranceDays());
            Assert.Contains("on the 5th Fri ", pattern.ToString());
        }

        [Fact]
        public void ChangedOccurrenceWithAnAccentedSubjectIsWrittenAsItsLengthsSay()
        {
            var calendar = new devBiz.Groupware.iCalendar();
            calendar.Load(new MemoryStream(Encoding.UTF8.GetBytes(Meeting.Replace("Team sync (moved)", "R\u00e9union d\u00e9plac\u00e9e"))));
            byte[] record = new RecurrenceExceptionStructure(calendar.Events, calendar.TimeZones).ExceptionInfoList.Single();

            // After the times and flags: the subject's two lengths and its characters, then the location's.
            var reader = new BinaryReader(new MemoryStream(record));
            reader.ReadBytes(14);
            Assert.Equal(17, reader.ReadInt16());
            Assert.Equal("R\u00e9union d\u00e9plac\u00e9e", Encoding.GetEncoding(1252).GetString(reader.ReadBytes(reader.ReadInt16())));
            Assert.Equal(new short[] { 7, 6 }, new[] { reader.ReadInt16(), reader.ReadInt16() });
            Assert.Equal("Room 2", Encoding.ASCII.GetString(reader.ReadBytes(6)));
            Assert.Equal(record.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void CalendarOverMapiReadsTheImportedSeriesAsTheCalendarSyncSendsIt()
        {
            DateTime started = DateTime.UtcNow.AddSeconds(-1);
            // The accepted request stays in the calendar as the appointment, with the series' end (the tenth Monday).
            Item request = ImportMeeting().GetCalendarFolder().FindItems(new ItemView(10)).Single();
            request.ItemClass = "IPM.Appointment";
            request.SetExtendedProperty(OutlookCalendarExtendedProps.SERIES_END_TIME, new DateTime(2027, 3, 8, 10, 0, 0, DateTimeKind.Utc));
            request.Update(ConflictResolutionMode.AlwaysOverwrite);
            var connection = new CMapiConnectionClass();
            var profile = new MAPIProfileROTConfigurationData { ProfileName = "TELLERA-ROT", ExchangeServerName = "ex01", MailboxName = "ann" };
            Assert.True(RotProfile.CreateRotProfile(profile, LogManager.GetLogger(typeof(CalendarTests)), connection));
            connection.Logon(profile.ProfileName, 0);
            IMailbox mailbox = connection.OpenMailbox("/o=contoso/cn=Microsoft Private MDB", "/o=contoso/ou=Exchange/cn=Recipients/cn=ann");

            using (var calendar = new TELLERA.Components.Synchronization.Mailbox.Exchange.CalendarFolder(mailbox) { BaseDate = new DateTime(2026, 12, 1) })
            {
                CalendarEntry entry = calendar.GetAllCalendarEntries().Cast<CalendarEntry>().Single();
                Assert.Equal("Team sync", entry.Subject);
                Assert.Equal(new DateTime(2027, 1, 4, 9, 0, 0), entry.StartTime);
                Assert.True(entry.IsRecurringEvent);
                Assert.Equal(RecurrenceType.Weekly, entry.RecurrencePattern.RecurrenceType);
                Assert.Equal(0x02, entry.RecurrencePattern.DayOfWeekMask);
                Assert.Equal(2, entry.RecurrencePattern.Exceptions.Count);
                Assert.Equal(1, calendar.GetCountOfCalendarEntries());
                // What a diff run sends: new since the last sync, and nothing changed after now.
                Assert.True(entry.CreatedTime > started && entry.LastModifiedTime >= entry.CreatedTime);
                Assert.Equal(entry.EntryID, calendar.GetModifiedCalendarEntries(started).Cast<CalendarEntry>().Single().EntryID);
                Assert.Empty(calendar.GetModifiedCalendarEntries(DateTime.UtcNow.AddMinutes(1)));
            }

            // A series in the plain GMT zone, whose name carries no offset, keeps its exceptions.
            request.SetExtendedProperty(OutlookCalendarExtendedProps.TIMEZONE, "(GMT) Greenwich Mean Time : Dublin, Edinburgh, Lisbon, London");
            request.Update(ConflictResolutionMode.AlwaysOverwrite);
            using (var calendar = new TELLERA.Components.Synchronization.Mailbox.Exchange.CalendarFolder(mailbox) { BaseDate = new DateTime(2026, 12, 1) })
                Assert.Equal(2, calendar.GetAllCalendarEntries().Cast<CalendarEntry>().Single().RecurrencePattern.Exceptions.Count);
        }

        /// <summary>The meeting request as the recovery hands it over: its only part is the iCalendar.</summary>
        private class RestoredMeeting : IMailMessage, IMailMessagePart
        {
            public string Text;
            public IList To { get { return new ArrayList { new Address("Ann", "ann@contoso.local") }; } }
            public IList CC { get { return new ArrayList(); } }
            public IList BCC { get { return new ArrayList(); } }
            public Address From { get { return new Address("Bob", "bob@contoso.local"); } }
            public string FromUserName { get { return "Bob"; } }
            public Address Sender { get { return From; } }
            public Address ReplyTo { get { return null; } }
            public Importance Importance { get { return Importance.Normal; } }
            public Sensitivity Sensitivity { get { return Sensitivity.NONE; } }
            public string Subject { get { return "Team sync"; } }
            public string BodyText { get { return null; } }
            public string HTMLBodyText { get { return null; } }
            public string BodyCharset { get { return "utf-8"; } }
            public DateTime TimeSent { get { return new DateTime(2026, 12, 1, 9, 0, 0, DateTimeKind.Utc); } }
            public DateTime TimeReceived { get { return TimeSent; } }
            public string AllHeaders { get { return "Subject: Team sync\r\n"; } }
            public bool IsRead { get { return true; } }
            public bool IsRepliedTo { get { return false; } }
            public bool IsFlagged { get { return false; } }
            public bool IsForwarded { get { return false; } }
            public bool IsSMIMEMessage { get { return false; } }
            public IMailMessagePart RootPart { get { return this; } }
            public IEnumerable<IAttachment> Attachments { get { return new IAttachment[0]; } }
            public string UniqueID { get { return "team-sync"; } }
            public string SMTPID { get { return null; } }
            public string MimeType { get { return "text/calendar"; } }
            public IList MessageParts { get { return new ArrayList(); } }
            public string FileName { get { return null; } }
            public string ContentId { get { return null; } }
            public void WriteMimeMessage(Stream stream) { }
            public Stream GetContentStream() { return new MemoryStream(Encoding.UTF8.GetBytes(Text)); }
            public MessageHashCriteria CalculateHash() { return null; }
            public void AddKeysToHash(MessageHashCriteria hash) { }
            public object GetService(Type serviceType) { return null; }
            public void Dispose() { }
        }
    }
}

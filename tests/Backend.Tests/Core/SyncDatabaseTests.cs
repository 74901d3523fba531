using System;
using TELLERA.Components.Database;
using TELLERA.Components.Synchronization.Directory;
using Xunit;

namespace Backend.Tests.Core
{
    /// <summary>The sync tasks' local databases in bin/Databases, as SyncDatabaseSettings.xml lays them out.</summary>
    public class SyncDatabaseTests
    {
        private static DirectoryUser NewUser(string displayName)
        {
            string dn = "CN=" + Guid.NewGuid().ToString("N") + ",OU=Users,DC=example,DC=com";
            return new DirectoryUser(dn, "SYS0000001", "ann@example.com", displayName, "MAIL01", "CN=MAIL01", "CN=Store1",
                "mbx-1", "MAIL01", "EXAMPLE", "ann", true, DListDataType.USER, false);
        }

        [Fact]
        public void DirectoryUserIsSavedAndReadBack()
        {
            DirectoryUser user = NewUser("Ann Example");

            Assert.True(DirectoryDB.Instance.SaveData(user));

            DirectoryUser read = DirectoryDB.Instance.GetDatabaseObject(user.DistinguishedName);
            Assert.Equal("Ann Example", read.DisplayName);
            Assert.Equal("ann@example.com", read.EmailAddress);
            Assert.Equal(DListDataType.USER, read.Type);
            Assert.Equal("false", read.OnPreExchange2013Server);
        }

        [Fact]
        public void SavingAgainUpdatesTheRowAndLookupIgnoresCase()
        {
            DirectoryUser user = NewUser("Old Name");
            Assert.True(DirectoryDB.Instance.SaveData(user));
            user.DisplayName = "New Name";

            Assert.True(DirectoryDB.Instance.SaveData(user));

            Assert.Equal("New Name", DirectoryDB.Instance.GetDatabaseObject(user.DistinguishedName.ToLowerInvariant()).DisplayName);
        }

        [Fact]
        public void TruncateEmptiesTheDirectoryDatabase()
        {
            DirectoryUser user = NewUser("Gone Soon");
            Assert.True(DirectoryDB.Instance.SaveData(user));
            Assert.True(DirectoryDB.Instance.TestDatabase());

            Assert.True(DirectoryDB.Instance.Truncate());

            Assert.Null(DirectoryDB.Instance.GetDatabaseObject(user.DistinguishedName));
        }

        [Fact]
        public void ContactAndCalendarEntriesAreKeptAndReadBack()
        {
            string systemId = Guid.NewGuid().ToString("N").Substring(0, 11);
            DateTime synced = new DateTime(2024, 3, 1, 12, 30, 0, DateTimeKind.Utc);

            Assert.True(ContactsInfoDB.Instance.SaveData(new ContactDatabaseData(systemId, 42, 3, synced)));
            Assert.True(CalendarInfoDB.Instance.SaveData(new CalendarDatabaseData(systemId, 7, synced, synced.AddDays(-1))));

            ContactDatabaseData contacts = ContactsInfoDB.Instance.GetDatabaseObject(systemId);
            Assert.Equal(42, contacts.NumberContactEntries);
            Assert.Equal(3, contacts.NumberPDLS);
            Assert.Equal(synced, contacts.LastSyncTime.ToUniversalTime());
            CalendarDatabaseData calendar = CalendarInfoDB.Instance.GetDatabaseObject(systemId);
            Assert.Equal(7, calendar.NumberCalendarEntries);
            Assert.Equal(synced.AddDays(-1), calendar.LastFullSyncTime.ToUniversalTime());
        }

        [Fact]
        public void CopyDirectoryFilesMakesThePdlCopies()
        {
            DirectoryUser user = NewUser("Pat Example");
            Assert.True(DirectoryDB.Instance.SaveData(user));
            DistributionList list = new DistributionList { DistinguishedName = "CN=" + Guid.NewGuid().ToString("N"), DisplayName = "Sales" };
            Assert.True(FullyExpandedDListDB.Instance.SaveData(list));

            Assert.True(DatabaseMisc.CopyDirectoryFiles());

            Assert.Equal("Pat Example", PDLDirectoryDB.Instance.GetDatabaseObject(user.DistinguishedName).DisplayName);
            Assert.Equal("Sales", PDLFullyExpandedDListDB.Instance.GetDatabaseObject(list.DistinguishedName).DisplayName);
        }
    }
}

using System;
using System.Collections.Generic;
using TELLERA.LyncArchive.Metadata;
using Xunit;

namespace Backend.Tests.LyncArchive
{
    public class LyncArchiveMetadataTests
    {
        /// <summary>
        /// A database starts at the retention date; a shorter retention moves a start that falls
        /// before it, a longer one moves every start back to the new date.
        /// </summary>
        [Fact]
        public void ArchivingWindowsFollowTheRetentionDays()
        {
            var metadata = new LyncArchiveMetadata(ProgramRunner.NewFolder(), 6, 5, 12);
            metadata.CreateWorkingDirectories();
            var databases = new HashSet<string> { "sql01\\arch" };
            Func<int, DateTime> start = days => metadata.LoadAllLyncSQLArchivingMetadata(databases, days).ListOfLyncSQLArchivingInfo[0].StartDateTime;

            Assert.Equal(DateTime.Today.AddDays(-30), start(30));
            LyncSQLArchivingMetadata database = metadata.LoadAllLyncSQLArchivingMetadata(databases, 30).ListOfLyncSQLArchivingInfo[0];
            database.StartDateTime = DateTime.Today.AddDays(-20);
            metadata.SaveLyncSQLArchivingMetadata(database);

            Assert.Equal(DateTime.Today.AddDays(-20), start(30));
            Assert.Equal(DateTime.Today.AddDays(-10), start(10));
            Assert.Equal(DateTime.Today.AddDays(-60), start(60));
        }
    }
}

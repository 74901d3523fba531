using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Backend.Tests.Unstub;
using TELLERA.Components.Synchronization.Mailbox;
using Xunit;

namespace Backend.Tests.ProcessUsers
{
    /// <summary>
    /// ProcessUsersCmd (040) run as its own process, as its user runs it (its commands are registered
    /// once per process), over a mailbox with a stubbed attachment.
    /// </summary>
    public class ProcessUsersCmdTests
    {
        private static string Run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProcessUsersCmd.exe");
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            }))
            {
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void UnstubOfAMailboxDnRestoresItsStubbedAttachment()
        {
            using (var vaultBox = new StubbedMailbox(0))
            {
                string output = Run("unstub", StubbedMailbox.AnnDn);

                Assert.DoesNotContain("ERROR", output);
                using (var message = vaultBox.InboxMessage())
                {
                    Assert.Equal(StubStatus.NOT_STUBBED, message.StubbingStatus);
                }
                Assert.Contains("storageID=\"4711\"", vaultBox.Unstubbed);
            }
        }

        [Fact]
        public void StubMigrateOfTheAddressesOfAnInputFileWritesTheStubbingIntoTheStubbedAttachmentThatUnstubRestores()
        {
            using (var vaultBox = new StubbedMailbox(0, true))
            {
                string list = Path.Combine(ProgramRunner.NewFolder(), "users.txt");
                File.WriteAllLines(list, new[] { "Users to migrate", StubbedMailbox.Ann });
                Func<bool> migrated = () => Directory.GetFiles(vaultBox.StoreFolder, "*", SearchOption.AllDirectories).Any(f => File.ReadAllText(f).Contains("ATTACHMENT_HASH"));
                Assert.False(migrated());

                string output = Run("stubmigrate", "-inputfile", list);

                Assert.Contains("Quarterly report - 7 - 4711", output);
                Assert.DoesNotContain("ERROR", output);
                using (var message = vaultBox.InboxMessage())
                {
                    Assert.Equal(StubStatus.STUBBED, message.StubbingStatus);
                }
                Assert.True(migrated());

                // The EWS provider restores the stub that the MAPI provider made and the migration rewrote.
                output = Run("unstub", StubbedMailbox.AnnDn);

                Assert.DoesNotContain("ERROR", output);
                string restored = Path.Combine(ProgramRunner.NewFolder(), "report.pdf");
                using (var message = vaultBox.InboxMessage())
                {
                    Assert.Equal(StubStatus.NOT_STUBBED, message.StubbingStatus);
                    message.Attachments.Single().SaveToFile(restored);
                }
                Assert.Equal(StubbedMailbox.Report, File.ReadAllBytes(restored));
                Assert.Contains("storageID=\"4711\"", vaultBox.Unstubbed);
            }
        }

        [Fact]
        public void UnstubIsRefusedWhileTheUserIsInAStubbingPolicy()
        {
            using (var vaultBox = new StubbedMailbox(3))
            {
                string output = Run("unstub", "-primarySMTPAddress", StubbedMailbox.Ann);

                Assert.Contains("ERROR: There is an error", output);
                using (var message = vaultBox.InboxMessage())
                {
                    Assert.Equal(StubStatus.STUBBED, message.StubbingStatus);
                }
                Assert.Equal("", vaultBox.Unstubbed);
            }
        }
    }
}

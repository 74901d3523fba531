using System.IO;
using System.Linq;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.EWS.Synchronization;
using Xunit;

namespace Backend.Tests.Unstub
{
    /// <summary>UnstubCmd (047) as its user runs it, through 048's Unstubber and 029's UnstubTask.</summary>
    public class UnstubCmdTests
    {
        [Fact]
        public void StubbedAttachmentOfTheMailboxOfAnAddressComesBackFromTheVault()
        {
            using (var vaultBox = new StubbedMailbox(0))
            {
                string output = ProgramRunner.RunMain("UnstubCmd", "-primarySMTPAddress", StubbedMailbox.Ann);

                Assert.DoesNotContain("ERROR", output);
                using (var message = vaultBox.InboxMessage())
                {
                    Assert.Equal(StubStatus.NOT_STUBBED, message.StubbingStatus);
                    using (var content = (MemoryStream)((EwsAttachmentEntry)message.Attachments.Single()).EwsAttachment.GetStream())
                    {
                        Assert.Equal(StubbedMailbox.Report, content.ToArray());
                    }
                }
                Assert.Contains("storageID=\"4711\"", vaultBox.Unstubbed);
            }
        }
    
        [Fact]
        public void AnAddressOfTheInputFileThatNoMailboxHasFailsAndTheOthersAreStillUnstubbed()
        {
            using (var vaultBox = new StubbedMailbox(0))
            {
                string list = Path.Combine(ProgramRunner.NewFolder(), "users.txt");
                File.WriteAllLines(list, new[] { "nobody@contoso.local", StubbedMailbox.Ann });

                string output = ProgramRunner.RunMain("UnstubCmd", "-inputfile", list);

                Assert.Contains("Failed to unstub user with primary smtp email address: nobody@contoso.local", output);
                Assert.DoesNotContain("address: " + StubbedMailbox.Ann, output);
                using (var message = vaultBox.InboxMessage())
                {
                    Assert.Equal(StubStatus.NOT_STUBBED, message.StubbingStatus);
                }
            }
        }

        [Fact]
        public void WrongOptionsAreNamedAndTheUsageShown()
        {
            string missing = Path.Combine(ProgramRunner.NewFolder(), "none.txt");
            Assert.Contains("Input file = " + missing + " cannot be found", ProgramRunner.RunMain("UnstubCmd", "-inputfile", missing));
            Assert.Contains("Two users listed: /o=a and /o=b", ProgramRunner.RunMain("UnstubCmd", "/o=a", "/o=b"));
            Assert.Contains("Unknown command line argument: bogus", ProgramRunner.RunMain("UnstubCmd", "-bogus"));
            Assert.Contains("You must provide the primary SMTP Address", ProgramRunner.RunMain("UnstubCmd", "-v", "-primarySMTPAddress"));
            Assert.All(new[] { ProgramRunner.RunMain("UnstubCmd"), ProgramRunner.RunMain("UnstubCmd", "-?") }, output => Assert.Contains("Usage: Unstub", output));
        }
    }
}

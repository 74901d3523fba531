using System.IO;
using System.Linq;
using TELLERA.Components.Synchronization.Mailbox;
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
                    var copy = Path.Combine(ProgramRunner.NewFolder(), "copy.pdf");
                    message.Attachments.Single().SaveToFile(copy);
                    Assert.Equal(StubbedMailbox.Report, File.ReadAllBytes(copy));
                }
                Assert.Contains("storageID=\"4711\"", vaultBox.Unstubbed);
            }
        }
    }
}

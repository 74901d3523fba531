using System.IO;
using System.Linq;
using System.Xml.Linq;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Utils.Mail;
using Xunit;

namespace Backend.Tests.Core
{
    public class MailTests
    {
        [Fact]
        public void AddressListKeepsQuotedNamesBareAddressesAndNamesWithoutAddress()
        {
            var addresses = Address.ParseAddressList("\"Smith, John\" <john@x.com>, bob@y.com; Carol  Ann").Cast<Address>()
                .Select(a => a.Name + "|" + a.SMTPAddress);

            Assert.Equal(new[] { "Smith, John|john@x.com", "|bob@y.com", "Carol  Ann|carol_ann@local" }, addresses);
            var parser = new Rfc822AddressParser();
            Assert.True(parser.Parse("Jo <jo@x.com>"));
            Assert.Equal("jo@x.com", parser.Mailbox);
            Assert.False(parser.Parse("jo at x.com"));
        }

        [Fact]
        public void IndexLeavesOutTheSenderOfAMessageTheProductSent()
        {
            var info = new MessageInfo("m1", false) { RegistrationKey = "K1", ReplicationFormat = "MIME", Size = 10, CompressedSize = 5 };
            Assert.Equal("The message has no principals.", info.CheckForWriting());

            info.AddPrincipal(new ReplicationPrincipal("1", "ann@x.com", "ann@x.com", true));
            info.AddPrincipal(new ReplicationPrincipal("2", "bob@x.com", "bob@x.com", false));
            Assert.Null(info.CheckForWriting());
            string file = Path.Combine(ProgramRunner.NewFolder(), "m1.xml");
            info.Write(file);

            XElement index = XElement.Load(file);
            Assert.Equal("K1", (string)index.Element("RegistrationKey"));
            Assert.Equal(new[] { "2" }, index.Element("Principals").Elements().Select(p => (string)p.Attribute("id")));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using ExchangeStandIn;
using log4net;
using MapiWrapper;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using TELLERA.Components.Utils;
using TELLERA.EWS;
using TELLERA.EWS.Synchronization;
using Xunit;
using MailboxFolder = TELLERA.Components.Synchronization.Mailbox.Folder;

namespace Backend.Tests.Exchange
{
    /// <summary>
    /// The Exchange providers (012+022) as the core's ProviderManager loads them from bin/Providers,
    /// over the Exchange stand-in's mailbox store in a folder of the test's own.
    /// </summary>
    public class ExchangeProviderTests
    {
        private static ProviderManager NewProviderManager()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", ProgramRunner.NewFolder());
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            return new ProviderManager();
        }

        [Fact]
        public void EwsSettingsOfTheMailboxProviderReachItsConnections()
        {
            var manager = NewProviderManager();
            var config = (EWSProviderConfig)manager.CreateProviderConfig("E2K.Mailbox");
            config.EWSTimeOut = 30000;
            Assert.True(manager.SaveProviderConfig("E2K.Mailbox", config));
            Assert.Equal("TELLERA.EWS.Synchronization.EWSProviderConfigEditor, TELLERA.EWS", manager.LoadProviderConfig("E2K.Mailbox").EditorTypeName);
            MailStore.OpenMailbox("ann@contoso.local");

            var provider = (IMailboxSyncProvider)manager.GetProvider("E2K.Mailbox");
            ExchangeService service = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("ann@contoso.local", null);
            Assert.Equal(30000, service.Timeout);
            Assert.NotNull(service.Url);
            // An address that Autodiscover does not know fails, unless the EWS address is already known.
            Assert.Null(provider.ConnectToMailbox(new UserAccount { DisplayName = "Bob", EmailAddresses = { "bob@contoso.local" } }));
            Assert.Equal(service.Url, new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("bob@contoso.local", service.Url).Url);
        }

        [Fact]
        public void MapiProfileOfTheMailboxProviderIsMadeAndTheContactsDirectoryIsReadOverMapi()
        {
            var manager = NewProviderManager();
            Assert.Equal(SyncCapabilities.MailScan | SyncCapabilities.StubbingScan, manager.GetProviderDesc("E2K.MailScan").Capabilities);
            Assert.Equal("E2K.Mailbox", manager.GetCompatibleProviderDesc("E2K.MailScan", SyncType.Mailbox).ID);
            var config = (MapiProviderConfig)manager.CreateProviderConfig("E2K.MAPIMailbox");
            config.Profile = "TELLERA-ROT";
            Assert.True(manager.SaveProviderConfig("E2K.MAPIMailbox", config));
            Assert.Equal("TELLERA-ROT", ((MapiProviderConfig)manager.LoadProviderConfig("E2K.MAPIMailbox")).Profile);
            MailStore.OpenMailbox("svc@contoso.local");
            // A contact, as Outlook keeps it: display name, and the first e-mail address as a named property.
            var ews = new EwsMailboxConnection().CreateExchangeServiceToImpersonateUser("svc@contoso.local", null);
            var contact = new EmailMessage(ews) { ItemClass = "IPM.Contact" };
            contact.SetExtendedProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), "Bob Smith");
            contact.SetExtendedProperty(new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String), "bob@fabrikam.com");
            contact.Save(WellKnownFolderName.Contacts);

            var connection = new CMapiConnectionClass();
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => connection.Logon(config.Profile, 0));
            var profile = new MAPIProfileROTConfigurationData { ProfileName = config.Profile, ExchangeServerName = "ex01", MailboxName = "svc" };
            Assert.True(RotProfile.CreateRotProfile(profile, LogManager.GetLogger(typeof(ExchangeProviderTests)), connection));

            Assert.Equal("ex01", MapiProfileRegistryData.LoadROTConfigurationFromRegistry().ExchangeServerName);
            connection.Logon(config.Profile, 0);
            IMailbox mailbox = connection.OpenMailbox("/o=contoso/cn=Microsoft Private MDB", "/o=contoso/ou=Exchange/cn=Recipients/cn=svc");
            using (var contacts = new ContactsFolder(mailbox))
            {
                var read = contacts.GetAllContacts().Cast<ContactAccount>().Single();
                Assert.Equal("Bob Smith", read.name);
                Assert.Equal("bob@fabrikam.com", read.emailAddresses.First());
                Assert.Equal(1, contacts.GetCountOfContacts());
            }
        }
    }
}

using System;
using System.IO;
using log4net;
using MapiWrapper;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization.Directory.Exchange;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using Xunit;

namespace Backend.Tests.Exchange
{
    /// <summary>The Exchange providers as the consoles' setup leaves them.</summary>
    internal static class ExchangeProviders
    {
        /// <summary>E2K.Directory over Active Directory (slapd) on the given port, E2K.Mailbox over EWS, and E2K.MailScan if asked;
        /// with <paramref name="mapi"/> the MAPI family too: E2K.MAPIDirectory, E2K.MAPIMailbox over the MAPI profile TELLERA-ROT of ex1
        /// (pre-Exchange 2013) and E2K.MAPIMailScan, else none of them. The manager that saved them.</summary>
        internal static ProviderManager Configure(int ldapPort, bool mailScan, bool mapi = false)
        {
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var manager = new ProviderManager();
            foreach (string id in mapi ? new[] { "E2K.Directory", "E2K.MAPIDirectory" } : new[] { "E2K.Directory" })
            {
                var directory = (E2KDirectoryProviderConfig)manager.CreateProviderConfig(id);
                directory.Server = "127.0.0.1";
                directory.Port = ldapPort;
                directory.TreeString = "contoso.local";
                Assert.True(manager.SaveProviderConfig(id, directory));
            }
            Assert.True(manager.SaveProviderConfig("E2K.Mailbox", manager.CreateProviderConfig("E2K.Mailbox")));
            if (mailScan)
            {
                Assert.True(manager.SaveProviderConfig("E2K.MailScan", manager.CreateProviderConfig("E2K.MailScan")));
            }
            if (!mapi)
            {
                // The MAPI family an earlier test of this run configured is not left in the way (the import editor's New takes the first mail scan provider).
                foreach (string id in new[] { "E2K.MAPIDirectory", "E2K.MAPIMailbox", "E2K.MAPIMailScan" })
                {
                    manager.DeleteProviderConfig(id);
                }
            }
            else
            {
                var mailbox = (MapiProviderConfig)manager.CreateProviderConfig("E2K.MAPIMailbox");
                mailbox.Profile = "TELLERA-ROT";
                Assert.True(manager.SaveProviderConfig("E2K.MAPIMailbox", mailbox));
                Assert.True(manager.SaveProviderConfig("E2K.MAPIMailScan", manager.CreateProviderConfig("E2K.MAPIMailScan")));
                ExchangeEnvironmentData.SaveExchangeEnvironmentData(new ExchangeEnvironmentData { PreExchange2013Found = true });
                var profile = new MAPIProfileROTConfigurationData { ProfileName = mailbox.Profile, ExchangeServerName = "ex1", MailboxName = "svc" };
                Assert.True(RotProfile.CreateRotProfile(profile, LogManager.GetLogger(typeof(ExchangeProviders)), new CMapiConnectionClass()));
            }
            return manager;
        }
    }
}

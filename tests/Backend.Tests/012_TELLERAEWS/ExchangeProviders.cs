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
        /// <summary>E2K.Directory over Active Directory (slapd) on the given port, E2K.Mailbox over the MAPI profile TELLERA-ROT
        /// of ex1 (pre-Exchange 2013), and E2K.MailScan if asked; the manager that saved them.</summary>
        internal static ProviderManager Configure(int ldapPort, bool mailScan)
        {
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers"));
            var manager = new ProviderManager();
            var directory = (E2KDirectoryProviderConfig)manager.CreateProviderConfig("E2K.Directory");
            directory.Server = "127.0.0.1";
            directory.Port = ldapPort;
            directory.TreeString = "contoso.local";
            Assert.True(manager.SaveProviderConfig("E2K.Directory", directory));
            var mailbox = (MapiProviderConfig)manager.CreateProviderConfig("E2K.Mailbox");
            mailbox.Profile = "TELLERA-ROT";
            Assert.True(manager.SaveProviderConfig("E2K.Mailbox", mailbox));
            if (mailScan)
            {
                Assert.True(manager.SaveProviderConfig("E2K.MailScan", manager.CreateProviderConfig("E2K.MailScan")));
            }
            ExchangeEnvironmentData.SaveExchangeEnvironmentData(new ExchangeEnvironmentData { PreExchange2013Found = true });
            var profile = new MAPIProfileROTConfigurationData { ProfileName = mailbox.Profile, ExchangeServerName = "ex1", MailboxName = "svc" };
            Assert.True(RotProfile.CreateRotProfile(profile, LogManager.GetLogger(typeof(ExchangeProviders)), new CMapiConnectionClass()));
            return manager;
        }
    }
}

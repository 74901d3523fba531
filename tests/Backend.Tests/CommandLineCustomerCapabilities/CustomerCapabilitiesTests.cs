using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.IO.Compression;
using System.Reflection;
using Microsoft.Win32;
using TELLERA.Components;
using TELLERA.Components.Config;
using TELLERA.Components.Replication;
using TELLERA.Datacenter;
using TELLERA.Utils;
using Xunit;

namespace Backend.Tests.CommandLineCustomerCapabilities
{
    /// <summary>The commands of 009 as 023 runs them, against the Datacenter stand-in.</summary>
    public class CustomerCapabilitiesTests
    {
        private const string Program = "CommandLineCustomerCapabilities";
        private const string Accounts =
            "<Datacenter><Customer id='1' name='Example'><User name='root@example' password='secret' />" +
            "<Capability name='StubbingEnabled' value='True' />" +
            "<Branding brandName='Acme' abbrvAppName='AM' fullAppName='Acme Mail' installDir='Acme' /></Customer></Datacenter>";

        /// <summary>Runs a command that fails and returns the cause the program reports (and keeps in Install\Error).</summary>
        private static string Fails(params string[] args)
        {
            TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => ProgramRunner.RunMain(Program, args));
            return e.InnerException.InnerException.Message;
        }

        private static string Kept(DatacenterStandIn datacenter, string collection)
        {
            return File.ReadAllText(Path.Combine(datacenter.DataFolder, collection + ".xml"));
        }

        [Fact]
        public void CapsSignsInAndReportsARefusedLoginInTheInstallKey()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                Assert.Contains("Command: CAPS", ProgramRunner.RunMain(Program, "CAPS", "root@example", "secret", datacenter.Url + "/tellera"));
                Assert.Equal("The username or password was incorrect.  Please try again.",
                    Fails("CAPS", "root@example", "wrong", datacenter.Url + "/tellera"));
                using (RegistryKey install = Registry.LocalMachine.OpenSubKey(TELLERA.Customer.Capabilities.INSTALL_SUBKEY))
                {
                    Assert.Equal("The username or password was incorrect.  Please try again.", install.GetValue("Error"));
                }
            }
        }

        [Fact]
        public void VersionPrintsTheFileVersionOfTheCoreLibrary()
        {
            string tellera = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TELLERA.dll");
            Assert.Contains("Current version: " + FileVersionInfo.GetVersionInfo(tellera).FileVersion + "\n",
                ProgramRunner.RunMain(Program, "VERSION").Replace("\r", ""));
        }

        [Fact]
        public void UnsyncUnregistersTheSyncManagersKeyOnceAndItNoLongerSignsIn()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts.Replace("<User ", "<Key value='SYNC-KEY-1' /><User ")))
            using (ServicesManager services = new ServicesManager(new ServicesConfiguration(new System.Uri(datacenter.Url + "/tellera"))))
            {
                string url = datacenter.Url + "/tellera";
                ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY-1");
                Assert.Equal(1, services.Registration.getCustomerCapabilitiesByKey("SYNC-KEY-1").Status);

                ProgramRunner.RunMain(Program, "UNSYNC", url);

                Assert.Equal("An error occurred in unregistering SyncManager", Fails("UNSYNC", url));
                Assert.Equal(2, services.Registration.getCustomerCapabilitiesByKey("SYNC-KEY-1").Status); // refused
            }
        }

        [Fact]
        public void ValderaRegistersOnceAndUnuspsUnregistersTheKeyInTheRegistry()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                string url = datacenter.Url + "/tellera";
                ProgramRunner.RunMain(Program, "VALDERA", "root@example", "secret", "valdera1", "host1.example", "9000", url);
                Assert.Equal("There is already a registered  TELLERA Controller with that address & port.",
                    Fails("VALDERA", "root@example", "secret", "valdera2", "host1.example", "9000", url));
                string key = XElement.Parse(Kept(datacenter, "valderas")).Element("Valdera").Attribute("key").Value;
                using (RegistryKey valdera = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TELLERA\TELLERA\VALDERA"))
                {
                    valdera.SetValue("RegistrationKey", key);
                    valdera.SetValue("Name", "valdera1");
                }

                ProgramRunner.RunMain(Program, "UNUSPS", url);

                Assert.DoesNotContain(key, Kept(datacenter, "valderas"));
                using (RegistryKey valdera = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TELLERA\TELLERA\VALDERA"))
                {
                    Assert.Equal("", valdera.GetValue("RegistrationKey"));
                }
            }
        }

        [Fact]
        public void AuthRegistersOnceAndUnauthUnregistersTheEncryptedKeyOfTheAuthenticationManager()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                string url = datacenter.Url + "/tellera";
                ProgramRunner.RunMain(Program, "AUTH", "root@example", "secret", "auth1", "host1.example", "1.0.0.0", url);
                Assert.Equal("There is already a registered Authentication Manager with that name.",
                    Fails("AUTH", "root@example", "secret", "auth1", "host2.example", "1.0.0.0", url));
                Assert.Equal("Registration failed: could not login.", Fails("AUTH", "root@example", "wrong", "auth2", "host2.example", "1.0.0.0", url));
                string key = XElement.Parse(Kept(datacenter, "auths")).Element("Auth").Attribute("key").Value;
                ConfigManager.Instance.SetValue(ConfigManager.AUTH_COMPONENT, "registrationKey", DataProtector.Encrypt(key));

                ProgramRunner.RunMain(Program, "UNAUTH", url);

                Assert.DoesNotContain(key, Kept(datacenter, "auths"));
            }
        }

        [Fact]
        public void BrandDownloadsTheCustomersBrandingAndBrandInstallUnpacksIt()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                string files = ProgramRunner.NewFolder();
                foreach (string name in new[] { "branding.dll", "EULA.rtf", "RecoveryManagerHelp.htm", "RedirectorManagerHelp.htm", "SyncManagerHelp.htm", "RimSyncManagerHelp.htm" })
                {
                    File.WriteAllText(Path.Combine(files, name), name);
                }
                Directory.CreateDirectory(Path.Combine(datacenter.DataFolder, "branding", "1"));
                ZipFile.CreateFromDirectory(files, Path.Combine(datacenter.DataFolder, "branding", "1", "branding.zip"));
                string destination = ProgramRunner.NewFolder() + Path.DirectorySeparatorChar;

                ProgramRunner.RunMain(Program, "BRAND", destination, "root@example", "secret", datacenter.Url + "/tellera");
                Assert.Equal("Unable to connect to back end to back end.", Fails("BRAND", destination, "root@example", "secret", datacenter.Url + "/tellera", "missing.zip"));
                ProgramRunner.RunMain(Program, "BRANDINSTALL", destination + "branding.zip", destination + "installed");
                ProgramRunner.RunMain(Program, "BRANDINSTALL", destination + "branding.zip", destination + "installed");

                Assert.Equal("EULA.rtf", File.ReadAllText(Path.Combine(destination, "installed", "EULA.rtf")));
            }
        }

        [Fact]
        public void UnregvbAndUnregmanualimportserviceUnregisterTheVaultBoxKeysInTheRegistry()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "vaultboxes.xml"),
                    "<vaultboxes><VaultBox customer='1' key='VB-KEY-1' /><VaultBox customer='1' key='IMPORT-KEY-2' /></vaultboxes>");
                VaultBoxParameters.SaveVaultBoxConfigurationData(new VaultBoxParameters { VBRegistration = "VB-KEY-1", Address = "vb1.example" });
                using (RegistryKey import = Registry.LocalMachine.CreateSubKey(TELLERA.Customer.Capabilities.IMPORTSERVICE_SUBKEY))
                {
                    import.SetValue("tellera-customer-id", "IMPORT-KEY-2");
                }

                ProgramRunner.RunMain(Program, "UNREGVB", datacenter.Url + "/tellera");
                ProgramRunner.RunMain(Program, "UNREGMANUALIMPORTSERVICE", datacenter.Url + "/tellera");

                Assert.DoesNotContain("VaultBox", Kept(datacenter, "vaultboxes"));
                Assert.Null(VaultBoxParameters.LoadVaultBoxConfigurationData().VBRegistration);
            }
        }

        [Fact]
        public void ConfigureIisSetsTheSmtpServiceOfTheMetabaseOnDriveDToRelay()
        {
            string folder = ProgramRunner.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "d:"));
            File.WriteAllText(Path.Combine(folder, "d:", "orig_metabase.xml"), "<configuration xmlns='urn:microsoft-catalog:XML_Metabase_V64_0'><MBProperty>" +
                "<IIsSmtpService Location='/LM/SmtpSvc' MaxMessageSize='2' /><IIsSmtpServer Location='/LM/SmtpSvc/1' MaxMessageSize='1' MaxSessionSize='1' " +
                "MaxBatchedMessages='1' MaxRecipients='1' HopCount='1' SmartHost='' SmtpLocalDelayExpireMinutes='1' SmtpLocalNDRExpireMinutes='1' " +
                "SmtpRemoteDelayExpireMinutes='1' SmtpRemoteNDRExpireMinutes='1' DropDirectory='C:\\Drop' /></MBProperty></configuration>");
            string current = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = folder;
            try
            {
                ProgramRunner.RunMain(Program, "CONFIGUREIIS");
                ProgramRunner.RunMain(Program, "CONFIGUREIIS");
            }
            finally
            {
                System.Environment.CurrentDirectory = current;
            }

            XElement metabase = XElement.Load(Path.Combine(folder, "d:", "orig_metabase.xml"));
            XNamespace iis = "urn:microsoft-catalog:XML_Metabase_V64_0";
            XElement server = metabase.Element(iis + "MBProperty").Element(iis + "IIsSmtpServer");
            Assert.Equal("[127.0.0.99]", (string) server.Attribute("SmartHost"));
            Assert.Null(server.Attribute("DropDirectory"));
            Assert.Equal(5, metabase.Element(iis + "MBProperty").Elements(iis + "IIsSmtpDomain").Count(d => (string) d.Attribute("RouteAction") == "16"));
        }
    }
}

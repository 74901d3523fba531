using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using TELLERA.Components.Config;
using TELLERA.Components.Recovery;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Datacenter;
using TELLERA.Recovery;
using TELLERA.Recovery.Archive;
using LoginControl = TELLERA.UI.UserControls.WindowsForms.LoginControl;
using TELLERA.UI.UserControls.WPF;
using Xunit;

namespace Backend.Tests.Recovery
{
    public class RecoveryTests
    {
        private const string Accounts =
            "<Datacenter><Customer id='7' name='Example'><User name='root@example' password='secret' />" +
            "<Capability name='MultiOrgEnabled' value='false' />" +
            "<Archive name='March' file='march.tellera' content='march.content' mailboxes='2' messages='10' type='1' />" +
            "<Archive name='Legal hold' file='legal.tellera' mailboxes='1' messages='3' type='2' owner='false' reviewerGroup='legal' />" +
            "</Customer><Customer id='8' name='Other'><User name='other@example' password='pw' /></Customer></Datacenter>";

        /// <summary>The wizard runs on a back end machine registered with the Datacenter.</summary>
        public RecoveryTests()
        {
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Example");
        }

        /// <summary>Sign-in: the wizard's login control signs in against the Datacenter and hands on the capabilities.</summary>
        [Fact]
        public void LoginControlSignsInAndRefusesAWrongPassword()
        {
            XDisplay.Ensure();
            using (new DatacenterStandIn(Accounts))
            {
                using (LoginControl login = new LoginControl { EmailAddress = "root@example", RequireAdminAccess = true })
                {
                    TelleraAuthenticationEventArgs result = null;
                    login.AuthenticationComplete += (s, e) => result = e;

                    login.SignIn("wrong").Wait();
                    Assert.Equal(TelleraAuthenticationEventArgs.AuthenticationResult.Failure, result.Result);
                    Assert.Null(login.CustomerCapabilities);

                    login.SignIn("secret").Wait();
                    Assert.Equal(TelleraAuthenticationEventArgs.AuthenticationResult.Success, result.Result);
                    Assert.NotNull(login.CustomerCapabilities);
                    Assert.Equal("secret", login.TelleraAuthResponseToken);
                }
                DatacenterStandIn.ResetDatacenterClients();
            }
        }

        /// <summary>Archive choice and download: the customer's archives of a type, then the file with the signed-in user's credentials.</summary>
        [Fact]
        public void ArchivesAreListedAndDownloadedWithTheUsersCredentials()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                Directory.CreateDirectory(Path.Combine(datacenter.DataFolder, "recovery", "7"));
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "recovery", "7", "march.tellera"), "archive bytes");
                RecoveryContext context = RecoveryContext.Instance;

                var archives = new RecoveryComponent(context.Components.registrationComponent).listAvailableIndexFiles3("root@example", "secret", "1");
                RecoveryArchive2 march = Assert.Single(archives);
                Assert.Equal("March", march.Name);
                Assert.Equal(13L, march.Size);
                Assert.Equal(RecoveryArchive2.TYPE_RECOVERY, march.ArchiveType);
                Assert.Empty(new RecoveryComponent(context.Components.registrationComponent).listAvailableIndexFiles3("root@example", "wrong", "1"));

                WebClient client = new WebClient();
                context.Options.Username = "other@example";
                context.Options.Password = "pw";
                client.Headers[HttpRequestHeader.Authorization] = context.GetHttpRequestAuthenticationHeader();
                Assert.Throws<WebException>(() => client.DownloadString(march.URL));
                context.Options.Username = "root@example";
                context.Options.Password = "secret";
                client.Headers[HttpRequestHeader.Authorization] = context.GetHttpRequestAuthenticationHeader();
                Assert.Equal("archive bytes", client.DownloadString(march.URL));
                DatacenterStandIn.ResetDatacenterClients();
            }
        }

        /// <summary>Analysis keeps the archive's groups in the groups database below the local archive path.</summary>
        [Fact]
        public void GroupsAreKeptBelowTheLocalArchivePath()
        {
            string folder = ProgramRunner.NewFolder();
            RecoveryContext.Instance.Options.LocalArchivePath = folder;
            // The groups database takes the path when it is first used: an earlier test of this run may have used it.
            typeof(GroupsDB).TypeInitializer.Invoke(null, null);
            DistributionList group = new DistributionList { DistinguishedName = "CN=Sales,DC=example", DisplayName = "Sales" };
            group.AddMember(new DistributionListMember("CN=Ann,DC=example"));

            Assert.True(GroupsDB.Instance.SaveData(group));

            DistributionList read = GroupsDB.Instance.GetDatabaseObject("CN=Sales,DC=example");
            Assert.Equal("Sales", read.DisplayName);
            Assert.Equal("CN=Ann,DC=example", read.Members.Single().DistinguishedName);
            Assert.Null(GroupsDB.Instance.GetDatabaseObject("CN=Other,DC=example"));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(folder, "state", "group"), "*", SearchOption.AllDirectories));
        }
    }
}

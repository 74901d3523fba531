using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Backend.Tests.Exchange;
using TELLERA.Components.Config;
using TELLERA.Components.Database;
using TELLERA.Components.Recovery;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Recovery;
using TELLERA.Recovery.Archive;
using Xunit;

namespace Backend.Tests.Recovery
{
    /// <summary>Compiled once 045 (TELLERA.SyncManager.Core) is in the build, as the archive's mailboxes need it.</summary>
    public class ArchiveImageTests
    {
        private const string Accounts =
            "<Datacenter><Customer id='7' name='Example'><User name='root@example' password='secret' /><PrivateKey>{0}</PrivateKey>" +
            "<Archive name='March' file='march.tellera' content='march.content' mailboxes='1' messages='2' type='1' /></Customer></Datacenter>";

        public ArchiveImageTests()
        {
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Registration Key", "SYNC-KEY");
            ConfigManager.Instance.SetValue("SYNC_REGISTRATION_COMPONENT", "Org Name", "Example");
        }

        /// <summary>Opening an archive and importing: its index gives the mailboxes; each user's archive is downloaded from the archive's content with the user's credentials, its messages decrypted with the customer's key (from the Datacenter) and read with their flags.</summary>
        [Fact]
        public void AUsersEncryptedArchiveIsDownloadedAndItsMessagesRead()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            using (DatacenterStandIn datacenter = new DatacenterStandIn(string.Format(Accounts, System.Security.SecurityElement.Escape(KeyXml(rsa)))))
            {
                typeof(RecoveryContext).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                string content = Path.Combine(datacenter.DataFolder, "recovery", "7", "march.content");
                Directory.CreateDirectory(content);
                using (ZipArchive zip = ZipFile.Open(Path.Combine(content, "3.zip"), ZipArchiveMode.Create))
                {
                    AddEncrypted(zip, rsa, "inbox/1.host:2,RS", "From: Bob <bob@example>\r\nTo: Ann <ann@example>\r\nSubject: Hello\r\nMessage-ID: <1@example>\r\n\r\nHi Ann\r\n");
                    AddEncrypted(zip, rsa, "trash/2.host:2,", "From: Ann <ann@example>\r\nSubject: Old\r\n\r\nold\r\n");
                }
                RecoveryContext context = RecoveryContext.Instance;
                context.Options.Username = "root@example";
                context.Options.Password = "secret";
                string index = Path.Combine(ProgramRunner.NewFolder(), "march.tellera");
                File.WriteAllText(index, "TELLERA Active Recovery Archive 6.0\nMailbox Type\n3\tMailboxes/3/item\t/o=example/cn=ann\tEX\tann@example\tAnn\t2\t100\t\n");
                string error;
                Assert.True(context.OpenArchiveFile(index, datacenter.Url + "/recovery/7/march.content", ProgramRunner.NewFolder(), out error), error);
                MailboxDesc ann = Assert.Single(context.ArchiveDirectory.Mailboxes.Values.Cast<MailboxDesc>());
                IArchiveImage image = context.ArchiveImage;

                using (IUserArchive archive = image.GetUserArchive(ann))
                {
                    Assert.False(archive.HasErrors);
                    Assert.False(image.HasMoreChunks(ann));
                    Assert.Empty(archive.GetMessages("drafts"));
                    string message = Assert.Single(archive.GetMessages("inbox"));
                    string file = archive.ExtractMessage(message);
                    using (CDOMailMessage mail = new CDOMailMessage(file, "RS"))
                    {
                        Assert.Equal("Hello", mail.Subject);
                        Assert.Equal("bob@example", mail.From.SMTPAddress);
                        Assert.True(mail.IsRead && mail.IsRepliedTo && !mail.IsFlagged);
                        Assert.Contains("Hi Ann", mail.BodyText);
                    }
                    archive.RemoveExtractedMessage(file);
                    Assert.False(File.Exists(file));
                }
            }
        }

        /// <summary>
        /// The recovery job as the wizard runs it: the archive downloaded from the Datacenter into the local archive path and
        /// opened, matched against the directory (Active Directory over slapd), all users chosen, and the import through the
        /// mailbox provider (MAPI over the mailbox store) puts the user's messages into Inbox and Sent Items; the session's
        /// log beside the archive holds the user's result.
        /// </summary>
        [Fact]
        public void ADownloadedArchivesUserIsImportedIntoTheMailboxStore()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            using (ActiveDirectoryStandIn ad = new ActiveDirectoryStandIn("dc=contoso,dc=local", E2KDirectoryProviderTests.Directory))
            using (DatacenterStandIn datacenter = new DatacenterStandIn(string.Format(Accounts, System.Security.SecurityElement.Escape(KeyXml(rsa)))))
            {
                string content = Path.Combine(datacenter.DataFolder, "recovery", "7", "march.content");
                Directory.CreateDirectory(content);
                File.WriteAllText(Path.Combine(datacenter.DataFolder, "recovery", "7", "march.tellera"), "TELLERA Active Recovery Archive 6.0\nMailbox Type\n" +
                    "3\tMailboxes/3/item\tcn=ann,cn=recipients,ou=first administrative group,o=contoso\tEX\tann@contoso.local\tAnn Lee\t2\t100\t\n");
                using (ZipArchive zip = ZipFile.Open(Path.Combine(content, "3.zip"), ZipArchiveMode.Create))
                {
                    AddEncrypted(zip, rsa, "inbox/1.host:2,RS", "From: Bob <bob@contoso.local>\r\nSubject: Hello\r\n\r\nHi Ann\r\n");
                    AddEncrypted(zip, rsa, "sent-items/2.host:2,S", "From: Ann <ann@contoso.local>\r\nSubject: Re: Hello\r\n\r\nHi Bob\r\n");
                }

                // The machine's Exchange providers (the mailbox provider over EWS) and ann's mailbox.
                string store = ProgramRunner.NewFolder();
                Environment.SetEnvironmentVariable("EXCHANGE_STORE", store);
                ExchangeProviders.Configure(ad.Port, false);
                ExchangeStandIn.MailStore.OpenMailbox("ann@contoso.local");

                // Sign-in, the archive page's download (the registered customer's archives) and opening, the directory page's providers.
                ConfigManager.Instance.SetValue<int>("TELLERA_COMPONENT", "CustomerID", 7);
                typeof(RecoveryContext).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                RecoveryContext context = RecoveryContext.Instance;
                context.Options.Username = "root@example";
                context.Options.Password = "secret";
                context.Options.LocalArchivePath = ProgramRunner.NewFolder();
                Assert.True(context.Components.registrationComponent.LoadCustomerCapabilitiesByLogin("root@example", "secret"));
                RecoveryArchive march = context.Components.recoveryComponent.ListIndexFiles().Cast<RecoveryArchive>().Single();
                string archive = Path.Combine(context.Options.LocalArchivePath, "March.tellera");
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    client.Headers[System.Net.HttpRequestHeader.Authorization] = context.GetHttpRequestAuthenticationHeader();
                    client.DownloadFile(march.URL, archive);
                }
                string error;
                Assert.True(context.OpenArchiveFile(archive, march.ContentURL, context.Options.LocalArchivePath, out error), error);
                context.DirectoryProviderId = "E2K.Directory";
                context.MailboxProviderId = "E2K.Mailbox";

                // The analysis page's full analysis, then "All users".
                using (IDirectorySyncProvider provider = context.GetDirectoryProvider())
                {
                    context.ArchiveDirectory.BeginAnalysis(provider.GetTopology(), false);
                    foreach (UserAccount user in provider.GetUserAccountEnumerable(new string[0]))
                    {
                        context.ArchiveDirectory.UpdateMailbox(new DirectoryUser(user), false);
                    }
                }
                Assert.Equal(1, context.ArchiveDirectory.MatchedCount);
                context.Session.RecoverySetSelection.Add(new AllUsersSet());

                // The import page, then a rerun, which finds nothing left to import.
                foreach (string expected in new[] { "Imported mail for 1 users.", "Imported mail for 0 users." })
                {
                    string result = null;
                    using (ManualResetEvent done = new ManualResetEvent(false))
                    using (MailboxImporter importer = new MailboxImporter())
                    {
                        importer.ProgressCallback += (message, percent) => { if (percent == MailboxImporter.ImportPostProgressId) { result = message; done.Set(); } };
                        Assert.True(importer.StartImport());
                        Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)));
                    }
                    Assert.Equal(expected, result);
                }

                string mailbox = Path.Combine(store, "ann@contoso.local", "Top of Information Store");
                Assert.Contains("Hi Ann", File.ReadAllText(Directory.GetFiles(Path.Combine(mailbox, "Inbox"), "*.item.json").Single()));
                Assert.Contains("Hi Bob", File.ReadAllText(Directory.GetFiles(Path.Combine(mailbox, "Sent Items"), "*.item.json").Single()));
                string log = File.ReadAllText(Path.Combine(context.Options.LocalArchivePath, "March.log.html"));
                Assert.Contains("<span class=\"statusOk\">2 messages imported</span>", log);
                Assert.EndsWith("</body></html>", log.TrimEnd());
            }
        }

        /// <summary>An entry as the Datacenter encrypts it: IV and AES ciphertext, and its AES key encrypted with the customer's RSA key beside it.</summary>
        private static void AddEncrypted(ZipArchive zip, RSA rsa, string name, string mime)
        {
            using (Aes aes = Aes.Create())
            {
                byte[] plain = Encoding.ASCII.GetBytes(mime);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                using (Stream entry = zip.CreateEntry(name).Open())
                {
                    entry.Write(aes.IV, 0, aes.IV.Length);
                    entry.Write(cipher, 0, cipher.Length);
                }
                byte[] key = new RSAPKCS1KeyExchangeFormatter(rsa).CreateKeyExchange(aes.Key);
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name + ".key").Open()))
                {
                    writer.Write(Convert.ToBase64String(key));
                }
            }
        }

        private static string KeyXml(RSA rsa)
        {
            RSAParameters p = rsa.ExportParameters(true);
            Func<string, byte[], string> e = (n, v) => "<" + n + ">" + Convert.ToBase64String(v) + "</" + n + ">";
            return "<RSAKeyValue>" + e("Modulus", p.Modulus) + e("Exponent", p.Exponent) + e("ExponentPrivate", p.D) + e("PrimeP", p.P) +
                e("PrimeQ", p.Q) + e("ExponentPrimeP", p.DP) + e("ExponentPrimeQ", p.DQ) + e("Coefficient", p.InverseQ) + "</RSAKeyValue>";
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using TELLERA.Components.Config;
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
                typeof(TELLERA.Datacenter.ServicesManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                typeof(TELLERA.Datacenter.ServicesConfiguration).GetField("webservicesUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TELLERA.Datacenter.ServicesConfiguration.Default, null);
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
